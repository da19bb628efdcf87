using System;
using Elderen.Extensions;
using Zendedex.Security.Cryptography.Algorithms;

namespace Elderen.Utils
{
    /// <summary>
    /// Builds name-based version 5 GUIDs from a namespace GUID and SHA-1, with helpers to read a
    /// GUID's version and variant.
    /// </summary>
    public static class GuidGenerator
    {
        /// <summary>
        /// Standard predefined namespace GUIDs for DNS names, URLs, ISO OIDs and X.500 names.
        /// </summary>
        public static readonly Guid DnsNamespace = new Guid("6ba7b810-9dad-11d1-80b4-00c04fd430c8");

        public static readonly Guid UrlNamespace = new Guid("6ba7b811-9dad-11d1-80b4-00c04fd430c8");

        public static readonly Guid IsoOidNamespace = new Guid("6ba7b812-9dad-11d1-80b4-00c04fd430c8");

        public static readonly Guid X500Namespace = new Guid("6ba7b814-9dad-11d1-80b4-00c04fd430c8");

        /// <summary>
        ///  This is the correct, RFC-recommended way of computing the
        ///  name with a hash.
        /// </summary>
        public static Guid Create(Guid namespaceId, string name)
        {
            if (name == null) throw new ArgumentNullException("name");

            var nameBytes = System.Text.Encoding.UTF8.GetBytes(name);
            var namespceBytes = namespaceId.ToByteArray();

            // Guid.ToByteArray gives the first three fields little-endian; swapping makes them
            // big-endian (network order) before hashing.
            SwapByteOrder(namespceBytes);

            var data = namespceBytes.Concat(nameBytes);

            byte[] hash;
            using (IHashAlgorithm sha1 = HashAlgorithmFactory.CreateNonSecuritySHA1())
            {
                hash = sha1.ComputeHash(data);
            }

            return Create(hash);
        }

        /// <summary>
        /// Creates the sha1 hash.
        /// </summary>
        /// <param name="namespaceId">The namespace id.</param>
        /// <param name="hash">The hash.</param>
        public static Guid CreateSha1Hash2(Guid namespaceId, byte[] hash)
        {
            if (hash == null) throw new ArgumentNullException("hash");

            var namespceBytes = namespaceId.ToByteArray();

            SwapByteOrder(namespceBytes);

            var data = namespceBytes.Concat(hash);

            byte[] concatenatedHash;
            using (IHashAlgorithm sha1 = HashAlgorithmFactory.CreateNonSecuritySHA1())
            {
                concatenatedHash = sha1.ComputeHash(data);
            }
            return Create(concatenatedHash);
        }

        /// <summary>
        /// Creates the sha1 hash.<br/>
        /// This isn't quite what it looks like. Don't use this afterall. It is broken and needs to stay this way for legacy reasons
        /// </summary>
        /// <param name="hash">The hash.</param>
        public static Guid CreateSha1Hash_OldBadVersion(byte[] hash)
        {
            if (hash == null) throw new ArgumentNullException("hash");
            // Only a 20-byte input is accepted, and its first 16 bytes are used directly with no
            // namespace.
            if (hash.Length != 20) throw new ArgumentException("A SHA1 hash must be 20 bytes in length", "hash");

            return Create(hash);
        }

        /// <summary>
        /// Creates the sha1 hash.<br/>
        /// This isn't quite what it looks like. Don't use this afterall. It is broken and needs to stay this way for legacy reasons
        /// </summary>
        /// <param name="namespaceId">The namespace id.</param>
        /// <param name="hash">The hash.</param>
        [Obsolete("This is old and was not implemented correctly")]
        public static Guid CreateSha1Hash(Guid namespaceId, byte[] hash)
        {
            return CreateSha1Hash_OldBadVersion(hash);
        }

        /// <summary>
        /// Creates the sha1 hash.
        /// </summary>
        /// <param name="namespaceId">The namespace id.</param>
        /// <param name="name">The name.</param>
        public static Guid CreateSha1Hash(Guid namespaceId, string name)
        {
            return Create(namespaceId, name);
        }

        /// <summary>
        /// Needs at least 16 bytes; bytes past the 16th are dropped.
        /// </summary>
        private static Guid Create(byte[] hash)
        {
            var newGuid = new byte[16];

            Array.Copy(hash, 0, newGuid, 0, 16);

            // Keeps the low nibble and sets the version nibble to 5.
            newGuid[6] = (byte)((newGuid[6] & 0x0F) | 0x50);
            // Keeps the low six bits and sets the top two to binary 10, the RFC variant.
            newGuid[8] = (byte)((newGuid[8] & 0x3F) | 0x80);

            // Converts back from network order so the Guid constructor reads the fields correctly.
            SwapByteOrder(newGuid);

            return new Guid(newGuid);
        }

        public static GuidVersion GetVersion(this Guid _this)
        {
            // Byte 7 of ToByteArray is the high byte of the little-endian third field, whose top
            // nibble holds the version.
            var version = (_this.ToByteArray()[7] >> 4);

            if (!Enum.IsDefined(typeof(GuidVersion), version))
            {
                return GuidVersion.Unknown;
            }

            return (GuidVersion)version;
        }

        public static GuidVariant GetVariant(this Guid _this)
        {
            // Takes the top two bits of byte 8, so the result is only ever 0 to 3.
            return (GuidVariant)(_this.ToByteArray()[8] >> 6);
        }

        /// <summary>
        /// Reverses the byte order of the 4-, 2- and 2-byte fields; applying it twice restores the
        /// input.
        /// </summary>
        internal static void SwapByteOrder(byte[] guid)
        {
            SwapBytes(guid, 0, 3);
            SwapBytes(guid, 1, 2);
            SwapBytes(guid, 4, 5);
            SwapBytes(guid, 6, 7);
        }

        private static void SwapBytes(byte[] guid, int left, int right)
        {
            var temp = guid[left];
            guid[left] = guid[right];
            guid[right] = temp;
        }
    }
}
