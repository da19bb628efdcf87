using System;
using System.Security;

namespace Elderen.Agent.Security
{
    /// <summary>
    /// Defines methods for securing and obtaining encrypted content.
    /// </summary>
    public interface IEncryptionProvider
    {
        /// <summary>
        /// Gets a value indicating whether the provider supports encryption.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can encrypt; otherwise, <c>false</c>.
        /// </value>
        bool CanEncrypt { get; }

        /// <summary>
        /// Gets a value indicating whether the provider supports decryption.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can decrypt; otherwise, <c>false</c>.
        /// </value>
        bool CanDecrypt { get; }

        /// <summary>
        /// Gets the security provider's item id.
        /// </summary>
        /// <value>
        /// The item id of the security provider.
        /// </value>
        Guid EncryptionProviderItemId { get; }

        /// <summary>
        /// Encrypts the specified array.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <returns>The encrypted data.</returns>
        byte[] Encrypt(byte[] data);

        /// <summary>
        /// Decrypts the specified encrypted data.
        /// </summary>
        /// <param name="encrypted">The encrypted data.</param>
        /// <returns>The original data.</returns>
        byte[] Decrypt(byte[] encrypted);

        /// <summary>
        /// Encrypts the specified string.
        /// </summary>
        /// <param name="secret">The secret contents to encrypt. This value can be <c>null</c>.</param>
        /// <returns>The encrypted contents or null if the input secret was null.</returns>
        string EncryptSecure(string secret);

        /// <summary>
        /// Decrypts the specified string.
        /// </summary>
        /// <param name="encrypted">The encrypted contents.</param>
        /// <returns>The secret string or null if the encrypted contents were null.</returns>
        SecureString DecryptSecure(string encrypted);
    }
}
