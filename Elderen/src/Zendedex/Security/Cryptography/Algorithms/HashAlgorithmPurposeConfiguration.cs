using System;
using System.Collections.Generic;

namespace Zendedex.Security.Cryptography.Algorithms
{
	/// <summary>
	/// Maps one purpose to its candidate algorithms; the first id that resolves wins.
	/// </summary>
	public class HashAlgorithmPurposeConfiguration : IHashAlgorithmPurposeConfiguration
    {
	    public HashAlgorithmPurposes Purpose { get; set; }

        /// <summary>
        /// The algorithm Ids in the order of preference
        /// Select from -> <see cref="HashAlgorithms"/>
        /// </summary>
        public IEnumerable<Guid> AlgorithmIds { get; set; }
    }
}
