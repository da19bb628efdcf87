using System;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms.Encryption
{
    /// <summary>
	/// An implementation of <see cref="ISymmetricEncryptionAlgorithmInstanceFactory"/> for the AES-128 algorithm.
	/// </summary>
	/// <remarks>
	/// Is exported as <see cref="ExportName"/>.
	/// </remarks>
	public sealed class AES128EncryptionAlgorithmInstanceFactory : ISymmetricEncryptionAlgorithmInstanceFactory
	{
		/// <summary>
		/// The name under which this factory is exported.
		/// </summary>
		public const string ExportName = "AES128EncryptionAlgorithmInstanceFactory";

		#region IEncryptionAlgorithmFactory

		/// <inheritdoc/>
		public Guid AlgorithmId { get { return EncryptionAlgorithms.Symmetric.AES128Id; } }
		/// <inheritdoc/>
		public Guid AlgorithmFamilyId { get { return EncryptionAlgorithms.Symmetric.AESFamilyId; } }
		/// <inheritdoc/>
		public bool IsSymmetric { get { return true; } }
		/// <inheritdoc/>
		public int KeySize { get { return 128; } }

		/// <inheritdoc/>
		public IEncryptionAlgorithm Create()
		{
			// Kept outside the try so the catch block can dispose a native instance that was
			// created before a later step failed.
			SymmetricAlgorithm natSymAlg = null;
			try
			{
				natSymAlg = Aes.Create();

				// Must be set before the algorithm is wrapped, because the wrapper reports its key
				// size and derives keys from this value.
				natSymAlg.KeySize = this.KeySize;

				return new AES128EncryptionAlgorithm(natSymAlg);
			}
			catch
			{
				// The native algorithm is disposed only on failure; on success its ownership
				// passes to the returned wrapper, which disposes it.
				if (natSymAlg != null)
				{
					natSymAlg.Dispose();
				}

				throw;
			}
		}

		#endregion
	}
}
