/*
 * Members shared by encryption and decryption streams: the algorithm, the position, the length and
 * the wrapped stream.
 */
using System;
using System.IO;

namespace Zendedex.Security.Cryptography.Algorithms
{
	public interface ICryptoStreamBase : IDisposable
	{
		IEncryptionAlgorithm Algorithm { get; }
		long Length { get; }
		long Position { get; }
		Stream Stream { get; }
	}
}
