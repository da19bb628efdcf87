using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Elderen.Agent.Security
{
    /// <summary>
    /// RSA decryption of secrets encrypted to a certificate's public key.
    /// </summary>
    internal static class RSA
    {
        /// <summary>
        /// Decrypts base64 text laid out as ServerCertificateEncryptionProvider writes it: one length
        /// byte, the thumbprint of the certificate, then the OAEP-padded RSA cipher of the UTF-16 secret.
        /// </summary>
        public static SecureString Decrypt(X509Certificate2 certificate, string encrypted)
        {
            var data = Convert.FromBase64String(encrypted);
            var headerLength = 1 + data[0];
            var cipher = new byte[data.Length - headerLength];
            Buffer.BlockCopy(data, headerLength, cipher, 0, cipher.Length);

            var plain = ((RSACryptoServiceProvider)certificate.PrivateKey).Decrypt(cipher, true);
            try
            {
                var secret = new SecureString();
                for (var i = 0; i + 1 < plain.Length; i += 2)
                {
                    secret.AppendChar(BitConverter.ToChar(plain, i));
                }
                secret.MakeReadOnly();
                return secret;
            }
            finally
            {
                Array.Clear(plain, 0, plain.Length);
            }
        }
    }
}
