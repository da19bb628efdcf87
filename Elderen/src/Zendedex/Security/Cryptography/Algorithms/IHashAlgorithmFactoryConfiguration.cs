using System.Collections.Generic;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    ///     Provides a collection of hashing algorithms based on common-use cases
    /// </summary>

    public interface IHashAlgorithmFactoryConfiguration
    {
        /// <summary>
        ///     Initializes a collection of algorithm
        /// </summary>
        IEnumerable<IHashAlgorithmPurposeConfiguration> AlgorithmConfiguration { get; }
    }
}
