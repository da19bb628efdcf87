using System;
using System.IO;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// A hash algorithm instance, known by the <see cref="Id"/> and <see cref="Name"/> of its factory.
    /// File-only algorithms (Authenticode) hash whole files and throw for the buffer members.
    /// </summary>
    public interface IHashAlgorithm : ICryptoTransform
    {
        Guid Id { get; }

        string Name { get; }

        bool IsFileOnly { get; }

        /// <summary>
        /// The size of the computed hash, in bits (Authenticode: bytes).
        /// </summary>
        int HashSize { get; }

        byte[] Hash { get; }

        void Initialize();

        void Clear();

        byte[] ComputeHash(byte[] buffer);

        byte[] ComputeHash(byte[] buffer, int offset, int count);

        byte[] ComputeHash(Stream inputStream);
    }
}
