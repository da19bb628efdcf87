/*
 * Reads and rewrites the set of server certificates kept in the local machine store named by
 * CertLocationNameServer. Loading copies the store's contents into an immutable list before the
 * store is disposed. Saving makes the store hold exactly the given certificates, matched by
 * thumbprint without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Zendedex.Logging;
using Zendedex.Security;

namespace Elderen.Agent.Security.Cryptography
{
    [Export(typeof(IAgentCertificateManager))]
    public sealed class AgentCertificateManager : IAgentCertificateManager
    {
        public AgentCertificateManager(ICertificateStoreFactory csf, IApplicationLog log)
        {
            _csf = csf ?? throw new ArgumentNullException(nameof(csf));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private readonly ICertificateStoreFactory _csf;

        private readonly IApplicationLog _log;

        private const string CertLocationNameServer = "Ams";

        public IImmutableList<ICertificate2> LoadServerCertificates()
        {
            IImmutableList<ICertificate2> certificates;
            using (var certStore = _csf.GetStore(StoreLocation.LocalMachine, CertLocationNameServer))
            {
                // Copied before the using block ends, so the returned list does not depend on the
                // open store.
                certificates = certStore.Certificates.ToImmutableList();
            }
            return certificates;
        }

        public void SaveServerCertificates(IEnumerable<ICertificate2> certificates)
        {
            if(certificates == null) throw new ArgumentNullException(nameof(certificates));
            
            using (var certStore = _csf.GetStore(StoreLocation.LocalMachine, CertLocationNameServer, OpenFlags.ReadWrite))
            {
                // A snapshot taken before any removal, so the add loop below compares against the
                // store as it was when opened.
                var existingCerts = certStore.Certificates.ToImmutableList();

                foreach (var existing in existingCerts)
                {
                    // The input sequence is enumerated once for each existing certificate and once
                    // more below, so pass a materialized collection; null elements fail here on
                    // Thumbprint.
                    var cert = certificates.FirstOrDefault(c => StringComparer.OrdinalIgnoreCase.Equals(c.Thumbprint, existing.Thumbprint));
                    if (cert == null)
                    {
                        _log.Warning($"Removing existing server certificate \"{existing.FriendlyName}\" thumbprint: {existing.Thumbprint}.");
                        // Example: store holds A and B, input holds B and C; A is removed here, C
                        // is added below, and B is left untouched.
                        certStore.Remove(existing);
                    }
                }

                foreach (var adding in certificates)
                {
                    var cert = existingCerts.FirstOrDefault(c => StringComparer.OrdinalIgnoreCase.Equals(c.Thumbprint, adding.Thumbprint));
                    if (cert == null)
                    {
                        _log.Warning($"Adding server certificate \"{adding.FriendlyName}\" thumbprint: {adding.Thumbprint}.");
                        certStore.Add(adding);
                    }
                }
            }
        }
    }
}
