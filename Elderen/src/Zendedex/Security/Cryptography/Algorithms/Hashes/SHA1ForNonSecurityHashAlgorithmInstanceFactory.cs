/*
 * Supplies SHA-1 under an id and name separate from the plain SHA1 factory; each Create call wraps
 * a fresh SHA1.Create() instance rather than a named provider type.
 */
namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
    using System;
    using System.Security.Cryptography;

    public sealed class SHA1ForNonSecurityHashAlgorithmInstanceFactory : BaseHashAlgorithmInstanceFactory
    {
        public const string _Name = "SHA1NonSecurity";

        public static readonly Guid _Id = HashAlgorithms.SHA1ForNonSecurityId;

        public SHA1ForNonSecurityHashAlgorithmInstanceFactory()
            : base(
                () => new HashAlgorithmWrapper(SHA1.Create(), _Id, "SHA1NonSecurity"),
                _Id,
                "SHA1NonSecurity")
        {
        }
    }
}
