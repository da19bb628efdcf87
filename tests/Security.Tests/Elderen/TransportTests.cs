using System.Security.Cryptography;
using Elderen.Cryptography;
using Xunit;

namespace Security.Tests.Elderen
{
	/// <summary>The shared-secret transport encryption.</summary>
	public class TransportTests
	{
		[Fact]
		public void EncryptedStringDecryptsWithTheSameSecretOnly()
		{
			string cipher = Transport.Encrypt("pässword 42", "secret");

			Assert.NotEqual("pässword 42", cipher);
			Assert.Equal("pässword 42", Transport.Decrypt(cipher, "secret"));
			Assert.Throws<CryptographicException>(() => Transport.Decrypt(cipher, "other"));
		}
	}
}
