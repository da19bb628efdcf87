using System;
using Zendedex.Annotations;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Lookup key for signature algorithms, matched by name, id, content type and optional key
    /// type.
    /// </summary>
    [Immutable]
    public struct SignatureAlgorithmKey
    {
        public string Name { get; }

        public Guid Id { get; }

        /// <summary>
        /// The type of content supported by this algorithm; the "thing" being signed; note effectively nullable and defaults to <see cref="byte"/> array in absence of value.
        /// </summary>
        public Type ContentType { get; }

        /// <summary>
        /// The type of key supported by this algorithm; note effectively nullable and ignored in the absence of value.
        /// </summary>
        public Type KeyType { get; }

        /// <remarks>Both <see cref="KeyType"/> and <see cref="ContentType"/> are effectively nullable. If <see cref="KeyType"/> is <see langword="null"/> then no comparison takes place of it. <see cref="ContentType"/> defaults to <see cref="byte"/>.</remarks>
        public SignatureAlgorithmKey(string name, Guid id, Type contentType, Type keyType)
        {
            // A key needs at least a name or a non-empty id; either alone is enough.
            if (string.IsNullOrEmpty(name) && id == Guid.Empty)
            {
                throw new ArgumentException("Either name or id must be used", nameof(name));
            }

            Name = name;

            Id = id;

            ContentType = contentType;

            KeyType = keyType;
        }

        /// <summary>
        /// Equality is not symmetric. A null KeyType on this side matches any other KeyType, but
        /// not the other way round. Names compare ignoring case.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Equals must not throw on wrong type

            if (!(obj is SignatureAlgorithmKey other))
            {
                return false;
            }

            // A null name equals only a null name; an empty name is not treated as null.
            if (Name == null && other.Name != null)
            {
                return false;
            }

            if (Name != null && !StringComparer.OrdinalIgnoreCase.Equals(Name, other.Name))
            {
                return false;
            }

            if (Id != other.Id)
            {
                return false;
            }

            if (ContentType == null && other.ContentType != null)
            {
                return false;
            }

            if (ContentType != null)
            {
                if (other.ContentType == null || ContentType != other.ContentType)
                {
                    return false;
                }
            }

            if (KeyType != null)
            {
                if (other.KeyType == null || KeyType != other.KeyType)
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the name ignoring case and leaves out KeyType, so keys that Equals treats as
            // equal hash the same.
            unchecked
            {
                int hash = Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
                hash = (hash * 397) ^ Id.GetHashCode();
                return (hash * 397) ^ (ContentType == null ? 0 : ContentType.GetHashCode());
            }
        }
    }
}
