/*
 * Decrypts RC2 ciphertext, given as raw bytes or as Base64, into a read-only SecureString, with
 * the RC2 key derived from a secret string by ConstructKey.
 */
using System;
using System.Security;

namespace Elderen.Security {
    public static class SmpEncryption {

        #region Primitive string encryption methods

        [Obsolete("RC2 should not be used.")]
        public static SecureString DecryptRC2String(byte[] encrypted, string pszSecret) {
            System.Security.Cryptography.RC2CryptoServiceProvider rc2 = new System.Security.Cryptography.RC2CryptoServiceProvider();
            System.Text.UnicodeEncoding ue = new System.Text.UnicodeEncoding();
            byte[] clear;
            byte[] IV = new byte[8];
            byte[] key = ConstructKey(pszSecret, IV);
            clear = rc2.CreateDecryptor(key, IV).TransformFinalBlock(encrypted, 0, encrypted.Length);
            SecureString str = new SecureString();
            // The cleartext is read as little-endian UTF-16, two bytes per character, and copied
            // into the SecureString one char at a time.
            foreach (char c in ue.GetChars(clear)) {
                str.AppendChar(c);
            }
            str.MakeReadOnly();
            return str;
        }
        [Obsolete("RC2 should not be used.")]
        public static SecureString DecryptRC2Base64String(string ToDecrypt, string pszSecret) {
            // Text that is not valid Base64 throws FormatException before any decryption.
            byte[] ciphertextBytes = Convert.FromBase64String(ToDecrypt);
            return DecryptRC2String(ciphertextBytes, pszSecret);
        }


        #endregion


        #region Helper Methods

        /// <summary>
        /// Derives a 128-bit RC2 key with PasswordDeriveBytes, using SHA-1, one iteration and an
        /// 11-byte salt; decryption succeeds only if the encrypting side used the same secret,
        /// salt, iteration count and IV.
        /// </summary>
        internal static byte[] ConstructKey(string pszSecret, byte[] IV) {
            byte[] salt = new byte[11];
            System.Security.Cryptography.PasswordDeriveBytes pdb = new System.Security.Cryptography.PasswordDeriveBytes(pszSecret, salt, "SHA-1", 1);
            return pdb.CryptDeriveKey("RC2", "SHA1", 128, IV);
        }
        #endregion
    }
}
