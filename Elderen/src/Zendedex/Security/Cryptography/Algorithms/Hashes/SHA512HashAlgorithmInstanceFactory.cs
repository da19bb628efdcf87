/*
 * Registers SHA-512: each Create call returns a HashAlgorithmWrapper around a new
 * SHA512CryptoServiceProvider, labelled with the factory's own id and name.
 */
namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
    using System;
    using System.Security.Cryptography;

    public sealed class SHA512HashAlgorithmInstanceFactory : BaseHashAlgorithmInstanceFactory
    {
        public const string _Name = "SHA512";

        public static readonly Guid _Id = HashAlgorithms.SHA512Id;

        public SHA512HashAlgorithmInstanceFactory()
            : base(
                () => new HashAlgorithmWrapper(new SHA512CryptoServiceProvider(), _Id, "SHA512"),
                _Id,
                "SHA512")
        {
        }
    }
}
