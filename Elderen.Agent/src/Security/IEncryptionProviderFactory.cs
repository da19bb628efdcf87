using System;

namespace Elderen.Agent.Security
{
    /// <summary>
    /// Defines an object that can produce an encryption provider.
    /// </summary>
    public interface IEncryptionProviderFactory
    {
        /// <summary>
        /// Creates the encryption provider with the specified unique identifier.
        /// </summary>
        /// <param name="id">The unique identifier of the encryption provider.</param>
        /// <returns>The new encryption provider.</returns>
        IEncryptionProvider Create(Guid id);
    }
}
