using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Elderen.Agent.Logging;
using Zendedex.Security.Cryptography.Algorithms;
using Zendedex.Security.Cryptography.Algorithms.Encryption;
using Zendedex.Security.Cryptography.Algorithms.Hashes;
using Xunit;

namespace Security.Tests.Cryptography
{
	/// <summary>Hash and encryption algorithms as the factories hand them out.</summary>
	public class AlgorithmFactoryTests
	{
		[Fact]
		public void SigningPurposeHashesWithTheFirstConfiguredAlgorithm()
		{
			// SHA-1 is listed first among the instance factories, yet Signing yields SHA-256: the
			// configuration for the purpose decides, not the list order.
			var factory = new HashAlgorithmFactory(
				() => new IHashAlgorithmInstanceFactory[] { new SHA1ForNonSecurityHashAlgorithmInstanceFactory(), new SHA256HashAlgorithmInstanceFactory() },
				() => new DefaultHashAlgorithmFactoryConfiguration(),
				new ApplicationLog());

			using (IHashAlgorithm hash = factory.Create2(HashAlgorithmPurposes.Signing))
			{
				Assert.Equal(HashAlgorithms.SHA256Id, hash.Id);
				// The SHA-256 digest of "abc".
				Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", BitConverter.ToString(hash.ComputeHash(Encoding.ASCII.GetBytes("abc"))).Replace("-", ""));
			}
			// No instance factory for SHA-512 is registered, so Create throws.
			Assert.Throws<ArgumentException>(() => factory.Create(HashAlgorithms.SHA512Id));
		}

		[Fact]
		public void AuthenticodeHashesAPeImageWithoutChecksumAndCertificateAndAnyOtherFileWhole()
		{
			var factory = new HashAlgorithmFactory(
				() => new IHashAlgorithmInstanceFactory[] { new AuthenticodeHashAlgorithmInstanceFactory(), new Authenticode2HashAlgorithmInstanceFactory() },
				() => new DefaultHashAlgorithmFactoryConfiguration(),
				new ApplicationLog());
			byte[] pe = TinyPe32(), text = Encoding.ASCII.GetBytes("not a PE image\n");
			// The Authenticode rule: every byte in order but the checksum (0x98), the certificate-table
			// entry (0xD8) and the certificate data it points at (0x400, to the end).
			byte[] signed = pe.Take(0x98).Concat(pe.Skip(0x9C).Take(0xD8 - 0x9C)).Concat(pe.Skip(0xE0).Take(0x400 - 0xE0)).ToArray();
			string pePath = Path.GetTempFileName(), textPath = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(pePath, pe);
				File.WriteAllBytes(textPath, text);
				// "Auth" and "Auth2" are the names the two instance factories answer to; the cast
				// gives access to ComputeFileHash.
				var auth = (AuthenticodeHashAlgorithmBase)factory.Create("Auth");
				var auth2 = (AuthenticodeHashAlgorithmBase)factory.Create("Auth2");

				Assert.Equal(SHA1.Create().ComputeHash(signed), auth.ComputeFileHash(pePath));
				// A file that is not a PE image is hashed whole.
				Assert.Equal(SHA1.Create().ComputeHash(text), auth.ComputeFileHash(textPath));
				Assert.Equal(SHA256.Create().ComputeHash(signed), auth2.ComputeFileHash(pePath));
			}
			finally
			{
				File.Delete(pePath);
				File.Delete(textPath);
			}
		}

		/// <summary>A PE32 image: headers, one .text section at 0x200 and a 16-byte certificate table at 0x400.</summary>
		private static byte[] TinyPe32()
		{
			// The certificate table occupies the last 0x10 bytes, because the rule hashes
			// everything before 0x400.
			var pe = new byte[0x410];
			void U16(int at, int v) => BitConverter.GetBytes((ushort)v).CopyTo(pe, at);
			void U32(int at, uint v) => BitConverter.GetBytes(v).CopyTo(pe, at);
			U16(0, 0x5A4D); U32(0x3C, 0x40);                             // MZ, e_lfanew
			U32(0x40, 0x4550); U16(0x44, 0x14C); U16(0x46, 1);            // PE\0\0, i386, one section
			U16(0x54, 0xE0); U16(0x56, 0x0102);                           // optional header size, executable
			U16(0x58, 0x10B); U32(0x68, 0x1000); U32(0x74, 0x400000);     // PE32, entry point, image base
			U32(0x78, 0x1000); U32(0x7C, 0x200); U32(0x90, 0x2000);       // alignments, image size
			// The optional header starts at 0x58, so the checksum at +0x40 is at 0x98.
			U32(0x94, 0x200); U32(0x98, 0x12345678); U16(0x9C, 3);        // header size, checksum, console
			// Data directories start at 0x58 + 0x60 = 0xB8, and the certificate table, entry 4, is
			// at 0xB8 + 4 × 8 = 0xD8.
			U32(0xB4, 16); U32(0xD8, 0x400); U32(0xDC, 0x10);             // 16 directories, certificate table
			// The section table follows the optional header at 0x58 + 0xE0 = 0x138.
			Encoding.ASCII.GetBytes(".text").CopyTo(pe, 0x138);
			U32(0x140, 1); U32(0x144, 0x1000); U32(0x148, 0x200); U32(0x14C, 0x200); U32(0x15C, 0x60000020);
			pe[0x200] = 0xC3;                                             // ret
			// The length 0x10 matches the directory size set at 0xDC.
			U32(0x400, 0x10); U16(0x404, 0x200); U16(0x406, 2);           // WIN_CERTIFICATE, PKCS#7
			return pe;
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
			// Only the 256-bit AES factory is registered, so a 128-bit id of the same family is
			// not found.
			Assert.Throws<NotFoundEncryptionAlgorithmException>(() => factory.Create(EncryptionAlgorithms.Symmetric.AES128Id));
		}
	}
}
