/*
 * Describes one matched hash algorithm implementation: its id, its name, its file-only flag and
 * the delegate that creates instances. HashAlgorithmFactory builds these for
 * GetAllAlgorithmsForPurpose.
 */
using System;
using Zendedex.Annotations;

namespace Zendedex.Security.Cryptography.Algorithms
{
    [Immutable]
    public sealed class HashAlgorithmFactoryEntry
    {
        public Guid Id { get; }

        public string Name { get; }

        public bool IsFileOnly { get; }

        /// <summary>
        /// HashAlgorithmFactory supplies the instance factory's Create method here.
        /// </summary>
        public CreateHashAlgorithm CreateFunc { get; }

        /// <exception cref="ArgumentException">name is null or empty.</exception>
        /// <exception cref="ArgumentNullException">createFunc is <see langword="null"/>.</exception>
        public HashAlgorithmFactoryEntry(Guid id, string name, bool isFileOnly, CreateHashAlgorithm createFunc)
        {
            // The id is not validated, so Guid.Empty is accepted.
            Id = id;

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(@"name cannot be null or empty", nameof(name));
            }

            Name = name;

            IsFileOnly = isFileOnly;

            CreateFunc = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
        }
    }
}
