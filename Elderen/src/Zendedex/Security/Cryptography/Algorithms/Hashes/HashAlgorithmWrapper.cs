/*
 * Wraps a framework HashAlgorithm so it can be used as an IHashAlgorithm under a caller-supplied
 * id and name. Every hashing and transform member forwards to the wrapped instance, so state such
 * as Hash and block sizes comes from it. Id and Name are stored as given and are not checked
 * against the algorithm.
 */
namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// Presents a framework <see cref="HashAlgorithm"/> as an <see cref="IHashAlgorithm"/> under the id and name of its factory.
    /// </summary>
    public sealed class HashAlgorithmWrapper : IHashAlgorithm
    {
        private readonly HashAlgorithm _algorithm;

        public Guid Id { get; }

        public string Name { get; }

        /// <summary>
        /// Always false, because the wrapped algorithm accepts buffers and streams and not only
        /// whole files.
        /// </summary>
        public bool IsFileOnly => false;

        public HashAlgorithmWrapper(HashAlgorithm algorithm, Guid id, string name)
        {
            // A null algorithm is rejected here, so no forwarding member below ever meets a null.
            _algorithm = algorithm ?? throw new ArgumentNullException(nameof(algorithm));
            Id = id;
            Name = name;
        }

        /// <summary>
        /// In bits, as the framework reports it. For example, SHA-256 gives 256, not 32.
        /// </summary>
        public int HashSize => _algorithm.HashSize;
        public byte[] Hash => _algorithm.Hash;
        public int InputBlockSize => _algorithm.InputBlockSize;
        public int OutputBlockSize => _algorithm.OutputBlockSize;
        public bool CanTransformMultipleBlocks => _algorithm.CanTransformMultipleBlocks;
        public bool CanReuseTransform => _algorithm.CanReuseTransform;

        /// <summary>
        /// Initialize resets the wrapped algorithm so it can start a new hash after
        /// TransformFinalBlock.
        /// </summary>
        public void Initialize() => _algorithm.Initialize();
        public void Clear() => _algorithm.Clear();
        public byte[] ComputeHash(byte[] buffer) => _algorithm.ComputeHash(buffer);
        public byte[] ComputeHash(byte[] buffer, int offset, int count) => _algorithm.ComputeHash(buffer, offset, count);
        public byte[] ComputeHash(Stream inputStream) => _algorithm.ComputeHash(inputStream);
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) => _algorithm.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) => _algorithm.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
        /// <summary>
        /// Disposes the wrapped algorithm, so nothing else should keep using that instance
        /// afterwards.
        /// </summary>
        public void Dispose() => _algorithm.Dispose();
    }
}
