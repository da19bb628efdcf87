using System;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms.Encryption
{
    /// <summary>
	/// An implementation of <see cref="IEncryptionAlgorithm"/> for the Advanced Encryption Standard (AES) family of algorithms, specifically of the variant that uses a 128-bit key.
	/// </summary>
	public sealed class AES128EncryptionAlgorithm : BaseSymmetricEncrytpionAlgorithm
	{
		#region IEncryptionAlgorithm

		/// <inheritdoc/>
		public override Guid Id { get { return EncryptionAlgorithms.Symmetric.AES128Id; } }
		/// <inheritdoc/>
		public override Guid FamilyId { get { return EncryptionAlgorithms.Symmetric.AESFamilyId; } }

		#endregion

		/// <summary>
		/// The encapsulated native algorithm.
		/// </summary>
		public AES128EncryptionAlgorithm(SymmetricAlgorithm nativeAlgorithm) : base(nativeAlgorithm)
		{ }
	}
}
