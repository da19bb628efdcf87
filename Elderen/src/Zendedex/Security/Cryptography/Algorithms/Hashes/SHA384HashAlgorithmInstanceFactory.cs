/*
 * Registers SHA-384: each Create call returns a HashAlgorithmWrapper around a new
 * SHA384CryptoServiceProvider, labelled with the factory's own id and name.
 */
namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
    using System;
    using System.Security.Cryptography;

    public sealed class SHA384HashAlgorithmInstanceFactory : BaseHashAlgorithmInstanceFactory
    {
        public const string _Name = "SHA384";

        public static readonly Guid _Id = HashAlgorithms.SHA384Id;

        public SHA384HashAlgorithmInstanceFactory()
            : base(
                () => new HashAlgorithmWrapper(new SHA384CryptoServiceProvider(), _Id, "SHA384"),
                _Id,
                "SHA384")
        {
        }
    }
}
