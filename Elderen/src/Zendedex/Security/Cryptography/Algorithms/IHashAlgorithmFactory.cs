using System;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Creates hash algorithm instances by id, by name or by configured purpose.
    /// </summary>
    public interface IHashAlgorithmFactory
    {
        IHashAlgorithm Create(Guid id);

        IHashAlgorithm Create(string name);

        IHashAlgorithm Create2(HashAlgorithmPurposes purpose, bool includeFileOnly = default);
    }
}
