using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.IdentityModel.Selectors;
using Elderen.Agent.Management;

namespace Elderen.Agent.Services
{
    class AmsServerCertValidator : X509CertificateValidator
    {
        public override void Validate(X509Certificate2 certificate)
        {
            // As in CoreManagementAgent.ServerCertificateValidationCallback, self-signed servers stay
            // accepted unless the server certificate must be validated.
            if (CoreManagementAgent.GetServerCertificateMustBeValidated())
            {
                X509CertificateValidator.ChainTrust.Validate(certificate);
            }
        }
    }
}
