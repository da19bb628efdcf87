/*
 * Encrypts and decrypts strings with AES for transport as Base64 text. Both the key and the IV are
 * derived from a shared secret and a fixed salt through Rfc2898DeriveBytes. Encrypt and
 * DecryptBytes must set up the cipher identically: the same salt, the same sizes, and key bytes
 * drawn before IV bytes from the derivation. Decrypt returns the plaintext as a string, while
 * DecryptSecure copies it into a read-only SecureString.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.IO;

namespace Elderen.Cryptography
{
    /// <summary>
    /// Helper class containing utility functions.
    /// </summary>
    public class Transport
    {
        /// <summary>
        /// Prevents instances, since every member is static.
        /// </summary>
        private Transport() { }

        /// <summary>
        /// Encrypts the specified string.
        /// </summary>
        /// <param name="unencryptedString">The string to encrypt.</param>
        /// <param name="secret">The encryption secret.</param>
        /// <returns></returns>
        public static string Encrypt(string unencryptedString, string secret)
        {
            // A null input makes GetBytes throw ArgumentNullException.
            byte[] clearBytes = Encoding.UTF8.GetBytes(unencryptedString);
			

			byte[] _salt = Encoding.UTF8.GetBytes("TRANSPORT-SALT-PLACEHOLDER");

			MemoryStream ms = new MemoryStream();
			using (var aes = System.Security.Cryptography.Aes.Create())
			{
		
				var pdb = new Rfc2898DeriveBytes(secret, _salt);
                // Takes the largest size from the first legal range. For the standard Aes
                // implementation that is a 128-bit block and a 256-bit key, so 32 key bytes and
                // then 16 IV bytes are drawn.
                aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
                aes.KeySize = aes.LegalKeySizes[0].MaxSize;
		
				// The IV comes from the same derivation as the key, so a given secret always
				// yields the same key and IV, and equal plaintexts encrypt to equal output.
				aes.Key = pdb.GetBytes(aes.KeySize / 8);
				aes.IV = pdb.GetBytes(aes.BlockSize / 8);
				using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					cs.Write(clearBytes, 0, clearBytes.Length);
					cs.Flush();
					// Closing the CryptoStream writes the final padded block and also closes ms.
					// MemoryStream.ToArray still works on a closed stream, and an empty input
					// still produces one padded block.
					cs.Close();
				}

			}
			return Convert.ToBase64String(ms.ToArray());
		}

        /// <summary>
        /// Decrypts the specified string.
        /// </summary>
        /// <param name="encryptedString">The encrypted string.</param>
        /// <param name="secret">The encryption secret.</param>
        /// <returns></returns>
        private static byte[] DecryptBytes(string encryptedString, string secret)
        {

			// Throws FormatException when the input is not valid Base64.
			byte[] cipherBytes = Convert.FromBase64String(encryptedString);
			

			byte[] _salt = Encoding.UTF8.GetBytes("TRANSPORT-SALT-PLACEHOLDER");

			MemoryStream ms = new MemoryStream();
			using (var aes = System.Security.Cryptography.Aes.Create())
			{
                var pdb = new Rfc2898DeriveBytes(secret, _salt);
                aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
                aes.KeySize = aes.LegalKeySizes[0].MaxSize;

				aes.Key = pdb.GetBytes(aes.KeySize / 8);
				aes.IV = pdb.GetBytes(aes.BlockSize / 8);

				// Decryption also runs through a write-mode stream into ms, and the padding is
				// removed when the stream is closed.
				using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
				{
					cs.Write(cipherBytes, 0, cipherBytes.Length);
					cs.Flush();
					cs.Close();
				}

			}
			return ms.ToArray();
		}


        public static string Decrypt(string encryptedString, string secret)
        {
            byte[] decryptedBytes = DecryptBytes(encryptedString, secret);

            return Encoding.UTF8.GetString(decryptedBytes, 0, decryptedBytes.Length);
        }


        /// <summary>
        /// Decrypts the specified string.
        /// </summary>
        /// <param name="encryptedString">The encrypted string.</param>
        /// <param name="secret">The encryption secret.</param>
        /// <returns></returns>
        public static SecureString DecryptSecure(string encryptedString, string secret)
        {
            UTF8Encoding encoder = new UTF8Encoding();
            byte[] decryptedBytes = DecryptBytes(encryptedString, secret);

            SecureString value = new SecureString();
            // Each decoded char is appended separately, and then the SecureString is made
            // read-only so callers cannot change it.
            foreach (char ch in encoder.GetChars(decryptedBytes))
                value.AppendChar(ch);

            value.MakeReadOnly();
            return value;
        }
    }
}
