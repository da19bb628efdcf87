/*
 * Decrypts secrets addressed to this agent, using the certificate the management agent currently
 * holds, and returns them as a SecureString; it cannot encrypt. The provider is exported under a
 * GUID contract name, which lets EncryptionProviderFactory resolve it by id.
 */
using Elderen.Agent.Management;
using System;
using System.ComponentModel.Composition;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using Zendedex.Data.Contracts.Agent;
using Elderen.Security.Cryptography;

namespace Elderen.Agent.Security
{
    [Export("b65ddfc1-7069-4337-8dc6-a799ea906a4f", typeof(IEncryptionProvider))]
    public sealed class AgentCertificateEncryptionProvider : IEncryptionProvider
    {
        private readonly ICoreManagementAgent _agent;

        /// <summary>
        /// Reads the certificate from the agent on every access, so a certificate replaced on the
        /// agent is used by the next call.
        /// </summary>
        private X509Certificate2 _agentCertificate { get {return _agent.AgentCertificate;} }
        
        public AgentCertificateEncryptionProvider(ICoreManagementAgent agent)
        {
            _agent = agent ??
                     throw new ArgumentNullException(nameof(agent));
        }

        public Guid EncryptionProviderItemId => Zendedex.Data.Contracts.Agent.Constants.EncryptionProviders.AgentCertificateEncryptionProviderId;

        public bool CanEncrypt => false;

        public bool CanDecrypt => true;

        public byte[] Encrypt(byte[] data)
        {
            throw new NotSupportedException("This provider doesn't support encryption.");
        }

        public byte[] Decrypt(byte[] encrypted)
        {
            throw new NotSupportedException();
        }

        public string EncryptSecure(string secret)
        {
            throw new NotSupportedException("This provider doesn't support encryption.");
        }

        public SecureString DecryptSecure(string encrypted)
        {
            // Only the string path decrypts: the string is handed with the agent certificate to
            // the RSA helper, whose result is returned as is.
            return RSA.Decrypt(_agentCertificate, encrypted);
        }
    }
}
