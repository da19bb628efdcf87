/*
 * Derives a repeatable Guid from an id and a salt. The salt bytes, followed by the id's 16 bytes,
 * are hashed with the algorithm the factory creates for HashAlgorithms.SHA1ForNonSecurityId. The
 * first 16 hash bytes become the new Guid, so the same id and salt give the same result.
 */
using System;
using Zendedex.Security.Cryptography.Algorithms;
using Zendedex.Utils;

namespace Zendedex.Utils
{
    public class SHA1SaltedIdProvider
        : ISaltedIdGenerator
    {
        protected IHashAlgorithmFactory HashAlgorithmFactory { get; }

        public SHA1SaltedIdProvider( IHashAlgorithmFactory haf )
        {
            HashAlgorithmFactory = haf ?? throw new ArgumentNullException( nameof(haf) );
        }

        public Guid Generate(Guid id, Byte[] salt)
        {
            if (salt == null)
            {
                throw new ArgumentNullException(nameof(salt));
            }

            byte[] idBytes = id.ToByteArray();
            // For example, an 8-byte salt gives a 24-byte buffer: the salt fills bytes 0 to 7 and
            // the id fills bytes 8 to 23. An empty salt hashes the id alone.
            byte[] combo = new byte[salt.Length + idBytes.Length];

            Array.Copy( salt, 0, combo, 0, salt.Length );
            Array.Copy( idBytes, 0, combo, salt.Length, idBytes.Length );

            Byte[] hash;
            using( var sh = HashAlgorithmFactory.Create( HashAlgorithms.SHA1ForNonSecurityId ) )
            {
                hash = sh.ComputeHash( combo );
            }

            // Keeps only the first 16 bytes of the hash, the size a Guid takes; a SHA-1 digest is
            // 20 bytes, so 4 are dropped.
            Byte[] retValBytes = new Byte[16];
            Array.Copy( hash, 0, retValBytes, 0, retValBytes.Length );

            return new Guid(retValBytes);
        }
    }
}
