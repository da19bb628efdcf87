using System.Collections.Generic;

namespace Elderen.Core.Collections.Generic
{
    /// <summary>
    /// Defines an accessor which returns the count of items via <see cref="IReadOnlyCollection{T}.Count"/> along with <see cref="Contains(T)"/>
    /// </summary>
    public interface IReadOnlySet<T> : IReadOnlyCollection<T>
    {
        /// <summary>
        /// Membership test only; this set has no add or remove.
        /// </summary>
        bool Contains(T check);
    }
}
