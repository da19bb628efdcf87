/*
 * Encrypts data for the server, using the public key of the certificate the management agent
 * currently holds; it cannot decrypt. The output carries the certificate thumbprint ahead of the
 * ciphertext so that the receiver can tell which key was used.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Zendedex.Data.Contracts.Agent;
using Zendedex.Security;
using Elderen.Agent.Management;
using Elderen.Extensions;

namespace Elderen.Agent.Security
{
    [Export("6ce8cbd2-5f35-4f52-9b3f-cb5f1121fd0c", typeof(IEncryptionProvider))]
    public sealed class ServerCertificateEncryptionProvider : IEncryptionProvider
    {
        private readonly ICoreManagementAgent _agent;

        private X509Certificate2 _serverCertificate { get { return _agent.ServerCertificate; } }

        public ServerCertificateEncryptionProvider(ICoreManagementAgent agent)
        {
            _agent = agent ??
                throw new ArgumentNullException(nameof(agent));
        }

        public Guid EncryptionProviderItemId => Zendedex.Data.Contracts.Agent.Constants.EncryptionProviders.WebEncryptionProviderItemId;

        public bool CanEncrypt => true;

        public bool CanDecrypt => false;

        public byte[] Encrypt(byte[] data)
        {
            var key = _serverCertificate;

            // The cast throws InvalidCastException if the public key is not an
            // RSACryptoServiceProvider.
            var rsa = ((RSACryptoServiceProvider)key.PublicKey.Key);

            byte[] encrypted;

            using (var memory = new MemoryStream())
            {
                var thumbprint = key.Thumbprint.FromHexString();
                // The length fits in one byte, so the thumbprint must be at most 255 bytes; a
                // 20-byte thumbprint gives the layout 20, the 20 thumbprint bytes, then the
                // ciphertext.
                var length = new[] { (byte)thumbprint.Length };
                memory.Write(length, 0, 1);
                memory.Write(thumbprint, 0, thumbprint.Length);

                // True selects OAEP padding with SHA-1; for a 2048-bit key this limits data to 214
                // bytes and yields 256 bytes of ciphertext.
                var chipher = rsa.Encrypt(data, true);
                memory.Write(chipher, 0, chipher.Length);
                memory.Flush();

                encrypted = memory.ToArray();
            }

            return encrypted;
        }

        public byte[] Decrypt(byte[] encrypted)
        {
            throw new NotSupportedException("This provider doesn't support decryption");
        }

        public string EncryptSecure(string secret)
        {
            if (secret == null)
                return null;
            // UTF-16 uses two bytes per character, so a 2048-bit key caps the secret at 107
            // characters; a null secret returns null rather than throwing.
            return Convert.ToBase64String(Encrypt(System.Text.Encoding.Unicode.GetBytes(secret)));
        }

        public System.Security.SecureString DecryptSecure(string encrypted)
        {
            throw new NotSupportedException("This provider doesn't support decryption");
        }
    }
}
