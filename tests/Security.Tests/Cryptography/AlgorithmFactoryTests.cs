using System;
using System.Text;
using Elderen.Agent.Logging;
using Zendedex.Security.Cryptography.Algorithms;
using Zendedex.Security.Cryptography.Algorithms.Encryption;
using Zendedex.Security.Cryptography.Algorithms.Hashes;
using Xunit;

namespace Security.Tests.Cryptography
{
	/// <summary>J34: hash and encryption algorithms as the factories hand them out.</summary>
	public class AlgorithmFactoryTests
	{
		[Fact]
		public void SigningPurposeHashesWithTheFirstConfiguredAlgorithm()
		{
			var factory = new HashAlgorithmFactory(
				() => new IHashAlgorithmInstanceFactory[] { new SHA1ForNonSecurityHashAlgorithmInstanceFactory(), new SHA256HashAlgorithmInstanceFactory() },
				() => new DefaultHashAlgorithmFactoryConfiguration(),
				new ApplicationLog());

			using (IHashAlgorithm hash = factory.Create2(HashAlgorithmPurposes.Signing))
			{
				Assert.Equal(HashAlgorithms.SHA256Id, hash.Id);
				Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", BitConverter.ToString(hash.ComputeHash(Encoding.ASCII.GetBytes("abc"))).Replace("-", ""));
			}
			Assert.Throws<ArgumentException>(() => factory.Create(HashAlgorithms.SHA512Id));
		}

		[Fact]
		public void Aes256RoundTripsAndUnknownIdIsNotFound()
		{
			var factory = new EncryptionAlgorithmFactory(() => new IEncryptionAlgorithmInstanceFactory[] { new AES256EncryptionAlgorithmInstanceFactory() });
			byte[] plain = Encoding.UTF8.GetBytes("secret payload");

			using (var aes = factory.Create<ISymmetricEncryptionAlgorithm>(EncryptionAlgorithms.Symmetric.AESFamilyId, 256))
			{
				byte[] key = aes.GenerateKey(), iv = aes.GenerateIV();
				byte[] cipher = aes.Encrypt(plain, key, iv);

				Assert.NotEqual(plain, cipher);
				Assert.Equal(plain, aes.Decrypt(cipher, key, iv));
			}
			Assert.Throws<NotFoundEncryptionAlgorithmException>(() => factory.Create(EncryptionAlgorithms.Symmetric.AES128Id));
		}
	}
}
