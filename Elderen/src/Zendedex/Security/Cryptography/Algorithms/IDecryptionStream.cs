/*
 * Decryption stream contract that adds a Stream-style Read into a buffer segment.
 */
namespace Zendedex.Security.Cryptography.Algorithms
{
	public interface IDecryptionStream : ICryptoStreamBase
	{
		int Read(byte[] buffer, int offset, int count);
	}
}
