/*
 * Verifies the service's identity on the client by matching certificates. When a recipient
 * credential was supplied and the authorization context carries an X.509 claim set, the presented
 * certificate is accepted if its thumbprint matches the credential's default certificate or any
 * scoped certificate. Every other case, including no match, is decided by the framework's default
 * IdentityVerifier, which also supplies TryGetIdentity.
 */
using System;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Security;

namespace Elderen.ServiceModel.Security
{
    public class ServerIdentityVerifier : IdentityVerifier
    {
        /// <summary>
        /// This stays null with the parameterless constructor, which turns the thumbprint
        /// comparison off and leaves every decision to the default verifier.
        /// </summary>
        X509CertificateRecipientClientCredential _serviceCertificate = null;

        public ServerIdentityVerifier() : base() { }

        public ServerIdentityVerifier(X509CertificateRecipientClientCredential serviceCertificate) : base()
        {
            _serviceCertificate = serviceCertificate;
        }

        public override bool CheckAccess(EndpointIdentity identity, AuthorizationContext authContext)
        {
            // Only the first X.509 claim set is examined; any others in the context are ignored
            // for the thumbprint check.
            X509CertificateClaimSet x509ClaimSet = authContext.ClaimSets.FirstOrDefault(cs => cs is X509CertificateClaimSet) as X509CertificateClaimSet;
            if (_serviceCertificate != null && x509ClaimSet != null)
            {
                X509Certificate2 serverCertificate = x509ClaimSet.X509Certificate;
                if (IsConfiguredCertificate(_serviceCertificate.DefaultCertificate, serverCertificate)
                    || _serviceCertificate.ScopedCertificates.Values.Any(c => IsConfiguredCertificate(c, serverCertificate)))
                {
                    return true;
                }
            }

            // To examine the details of the ClaimSets collection, loop through
            // the key/value pairs.
            foreach (ClaimSet cs in authContext.ClaimSets)
            {
                foreach (Claim claim in cs)
                {
                    if (claim.ClaimType == "http://schemas.microsoft.com/ws/2005/05/identity/claims/x500distinguishedname")
                    {
                        X500DistinguishedName subject = (X500DistinguishedName)claim.Resource;
                    }
                }
            }
            return IdentityVerifier.CreateDefault().CheckAccess(identity, authContext);
        }

        private static bool IsConfiguredCertificate(X509Certificate2 expected, X509Certificate2 actual)
        {
            // A null certificate on either side never matches. Thumbprints compare ordinal and
            // case-insensitive, so "AB12" equals "ab12".
            return expected != null && actual != null
                && string.Equals(expected.Thumbprint, actual.Thumbprint, StringComparison.OrdinalIgnoreCase);
        }

        public override bool TryGetIdentity(EndpointAddress reference, out EndpointIdentity identity)
        {
            return IdentityVerifier.CreateDefault().TryGetIdentity(reference, out identity);
        }
    }
}
