using System;

namespace Zendedex.Security.Cryptography.Algorithms.Encryption
{
	/// <summary>
	/// Represents the factory bound to a particular algorithm
	/// </summary>
	public interface IEncryptionAlgorithmInstanceFactory
	{
		/// <summary>
		/// The id of the algorithm
		/// </summary>
		Guid AlgorithmId { get; }

		/// <summary>
		/// The id of the algorithm family
		/// </summary>
		Guid AlgorithmFamilyId { get; }

		/// <summary>
		/// Checks whether the algorithm is symmetric
		/// </summary>
		bool IsSymmetric { get; }

		/// <summary>
		/// Creates the encryption algorithm
		/// </summary>
		IEncryptionAlgorithm Create();
	}
}
