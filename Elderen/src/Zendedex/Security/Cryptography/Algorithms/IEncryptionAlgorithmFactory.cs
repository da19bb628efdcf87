using System;
using System.Linq;
using Zendedex.Annotations;

namespace Zendedex.Security.Cryptography.Algorithms
{
	/// <summary>
	/// Factory pattern for creating encryption algorithms
	/// </summary>
	public interface IEncryptionAlgorithmFactory
	{
		/// <summary>
		/// Creates a new encryption algorithm instance.
		/// </summary>
		/// <param name="id">The ID of the algorithm to be created.</param>
		[Throws(typeof(NotFoundEncryptionAlgorithmException), "When id not found")]
		IEncryptionAlgorithm Create(Guid id);

		/// <summary>
		/// Creates a new encryption algorithm instance.
		/// </summary>
		/// <param name="algorithmFamilyId">The ID of the family of algorithms to be created</param>
		/// <param name="keySize">The size of the key that will be developed the algorithm; must be a valid size returned from GetKeySize for the selected algorithm family</param>
		[Throws(typeof(NotFoundEncryptionAlgorithmException), "When id not found")]
		IEncryptionAlgorithm Create(Guid algorithmFamilyId, int keySize);

        /// <summary>
        /// Creates a new encryption algorithm instance of type T.
        /// </summary>
        /// <typeparam name="T">The exact form of algorithm expected; typically used when the algorithm needs to be 
        /// consumed as a specific type</typeparam>
        /// <param name="id">The ID of the algorithm to be created.</param>
        [Throws(typeof(NotFoundEncryptionAlgorithmException), "When id not found"),
         Throws(typeof(WrongTypeEncryptionAlgorithmException), "When the algorithm is not of type T")]
        T Create<T>(Guid id) where T : IEncryptionAlgorithm;

        /// <summary>
        /// Creates a new encryption algorithm instance of type T.
        /// </summary>
        /// <typeparam name="T">The exact form of algorithm expected; typically used when the algorithm needs to be 
        /// consumed as a specific type</typeparam>
        /// <param name="algorithmFamilyId">The ID of the family of algorithms to be created</param>
        /// <param name="keySize">The size of the key that will be developed the algorithm; must be a valid 
        /// size returned from GetKeySize for the selected algorithm family</param>
	    [Throws(typeof(NotFoundEncryptionAlgorithmException), "When id not found"),
         Throws(typeof(WrongTypeEncryptionAlgorithmException), "When the algorithm is not of type T")]
        T Create<T>(Guid algorithmFamilyId, int keySize) where T : IEncryptionAlgorithm;

        /// <summary>
        /// Gets the key size of the given algorithm
        /// </summary>
        /// <param name="id">The id of the algorithm</param>
        int GetKeySize(Guid id);
    }
}
