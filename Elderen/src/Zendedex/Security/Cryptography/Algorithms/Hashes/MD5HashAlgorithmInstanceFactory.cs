/*
 * Registers MD5 as a hash factory: each Create call wraps a new MD5CryptoServiceProvider in a
 * HashAlgorithmWrapper tagged with the same id and name the factory reports.
 */
namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
    using System;
    using System.Security.Cryptography;

    [Obsolete("Do not use MD5 for new code.")]
    public sealed class MD5HashAlgorithmInstanceFactory : BaseHashAlgorithmInstanceFactory
    {
        public const string _Name = "MD5";

        public static readonly Guid _Id = HashAlgorithms.MD5Id;

        public MD5HashAlgorithmInstanceFactory()
            : base(
                () => new HashAlgorithmWrapper(new MD5CryptoServiceProvider(), _Id, "MD5"),
                _Id,
                "MD5")
        {
        }
    }
}
