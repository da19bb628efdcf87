using System;

namespace Zendedex.Utils
{
    /// <summary>
    /// Generates a salted id, deterministic, based on a <paramref name="salt"/> and an <paramref name="id"/>
    /// </summary>
    public interface ISaltedIdGenerator
    {
        /// <summary>
		/// Generates an id that is salted to this particular instance
		/// </summary>
		/// <param name="id">The id to salt</param>
		/// <param name="salt">The salt used to salt the id</param>
		Guid Generate(Guid id, byte[] salt);
    }
}
