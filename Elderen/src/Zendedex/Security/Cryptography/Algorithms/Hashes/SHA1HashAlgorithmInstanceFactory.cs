/*
 * Registers SHA-1 under the SHA1 id and name; each Create call wraps a new
 * SHA1CryptoServiceProvider, whereas the non-security variant obtains its instance through
 * SHA1.Create().
 */
namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
    using System;
    using System.Security.Cryptography;

    [Obsolete("Do not use SHA1 for new code.")]
    public sealed class SHA1HashAlgorithmInstanceFactory : BaseHashAlgorithmInstanceFactory
    {
        public const string _Name = "SHA1";

        public static readonly Guid _Id = HashAlgorithms.SHA1Id;

        public SHA1HashAlgorithmInstanceFactory()
            : base(
                () => new HashAlgorithmWrapper(new SHA1CryptoServiceProvider(), _Id, "SHA1"),
                _Id,
                "SHA1")
        {
        }
    }
}
