using System;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms.Encryption
{
    /// <summary>
	/// An implementation of <see cref="IEncryptionAlgorithm"/> for the Advanced Encryption Standard (AES) family of algorithms, specifically of the variant that uses a 192-bit key.
	/// </summary>
	public sealed class AES192EncryptionAlgorithm : BaseSymmetricEncrytpionAlgorithm
	{
		#region IEncryptionAlgorithm

		/// <inheritdoc/>
		public override Guid Id { get { return EncryptionAlgorithms.Symmetric.AES192Id; } }
		/// <inheritdoc/>
		public override Guid FamilyId { get { return EncryptionAlgorithms.Symmetric.AESFamilyId; } }

		#endregion

		/// <summary>
		/// The encapsulated native algorithm.
		/// </summary>
		public AES192EncryptionAlgorithm(SymmetricAlgorithm nativeAlgorithm) : base(nativeAlgorithm)
		{ }
	}
}
