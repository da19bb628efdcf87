namespace Zendedex.Security.Cryptography.Algorithms.Encryption
{
	/// <summary>
	/// A factory is bound to a single key size, so each size needs its own factory.
	/// </summary>
	public interface ISymmetricEncryptionAlgorithmInstanceFactory : IEncryptionAlgorithmInstanceFactory
	{
		/// <summary>
		/// The supported key size
		/// </summary>
		int KeySize { get; }
	}
}
