using System;

using Zendedex.Extensions;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Encryption algorithm families don't really have a size.
    /// Encryption algorithmds have a well-defined AlgorithmFamily and KeySize.
    /// This struct *uniquely* identifies an algorithm (just with the AlgorithmFamily and KeySize)
    /// </summary>
    public struct AlgorithmFamilyAndKeySize
    {
        /// <summary>
        /// Empty equals default(AlgorithmFamilyAndKeySize), since both fields are zero.
        /// </summary>
        public static readonly AlgorithmFamilyAndKeySize Empty = new AlgorithmFamilyAndKeySize(Guid.Empty, 0);

        public Guid AlgorithmFamilyId { get; }
        public int KeySize { get; }

        public AlgorithmFamilyAndKeySize(Guid algorithmFamilyId, int keySize)
        {
            AlgorithmFamilyId = algorithmFamilyId;
            KeySize = keySize;
        }

        public override int GetHashCode()
        {
            // The hash uses the same two fields as Equals, so equal values always hash alike and
            // the struct can be used as a dictionary key.
            return HashCode.Combine(AlgorithmFamilyId, KeySize);
        }

        public override bool Equals(object obj)
        {
            // Only a boxed AlgorithmFamilyAndKeySize can match. Null or any other type returns
            // false.
            if (!(obj is AlgorithmFamilyAndKeySize))
                return false;
            var other = (AlgorithmFamilyAndKeySize)obj;
            return (AlgorithmFamilyId == other.AlgorithmFamilyId) && (KeySize == other.KeySize);
        }

        public override string ToString()
        {
            return $"AlgorithmFamilyId: {AlgorithmFamilyId}, KeySize: {KeySize}";
        }
    }
}
