/*
 * Registers SHA-256: each Create call returns a HashAlgorithmWrapper around a new
 * SHA256CryptoServiceProvider, labelled with the same id and name the factory reports.
 */
namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
    using System;
    using System.Security.Cryptography;

    public sealed class SHA256HashAlgorithmInstanceFactory : BaseHashAlgorithmInstanceFactory
    {
        public const string _Name = "SHA256";

        public static readonly Guid _Id = HashAlgorithms.SHA256Id;

        public SHA256HashAlgorithmInstanceFactory()
            : base(
                () => new HashAlgorithmWrapper(new SHA256CryptoServiceProvider(), _Id, "SHA256"),
                _Id,
                "SHA256")
        {
        }
    }
}
