/*
 * Contract for a symmetric algorithm with a fixed key size. Keys are derived from a password and
 * salt or generated, and IVs are generated. The same key and IV then drive stream wrappers,
 * stream-to-stream copies or whole byte-array calls.
 */
using System.IO;

namespace Zendedex.Security.Cryptography.Algorithms
{
	public interface ISymmetricEncryptionAlgorithm : IEncryptionAlgorithm
	{
		int KeySize { get; }

		byte[] DeriveKey(string password, byte[] salt);
		byte[] GenerateKey();
		byte[] GenerateIV();

		IEncryptionStream CreateEncryptionStream(Stream inner, byte[] key, byte[] iv);
		IDecryptionStream CreateDecryptionStream(Stream inner, byte[] key, byte[] iv);

		void Encrypt(Stream source, Stream target, byte[] key, byte[] iv);
		void Decrypt(Stream source, Stream target, byte[] key, byte[] iv);

		byte[] Encrypt(byte[] data, byte[] key, byte[] iv);
		byte[] Decrypt(byte[] data, byte[] key, byte[] iv);
	}
}
