using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Zendedex.Security;

using Elderen.Agent.Security.Cryptography;
using Elderen.Diagnostics;

namespace Elderen.Agent.Services
{
    /// <summary>
    /// Validates the callback channel by certificate pinning: the presented certificate
    /// must be byte-identical to a registered server certificate (stored via
    /// IAgentCertificateManager). Any other certificate is rejected.
    /// </summary>
    public sealed class AmsCallbackCertValidator : X509CertificateValidator
    {
        /// <summary>
        /// The agent's certificate store.
        /// </summary>
        private readonly IAgentCertificateManager _certMgr;

        public AmsCallbackCertValidator(IAgentCertificateManager certMgr)
        {
            _certMgr = certMgr ?? throw new ArgumentNullException("certMgr");
        }

        public override void Validate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new SecurityTokenValidationException(
                    "Callback rejected: no certificate was presented.");
            }

            // Present raw certificate bytes so the comparison is byte-exact and independent
            // of the X509Certificate2 wrapper instance.
            byte[] presented = certificate.RawData;
            byte[][] pinned = LoadRegisteredCertificates();

            if (pinned.Length == 0)
            {
                Logger.Warning(
                    "Callback rejected: no registered server certificate is stored. " +
                    "Presented certificate \"" + certificate.Subject +
                    "\" (" + certificate.Thumbprint + ").");

                throw new SecurityTokenValidationException(
                    "Callback rejected: no registered server certificate is stored.");
            }

            if (pinned.Any(raw => raw.SequenceEqual(presented)))
            {
                return;
            }

            Logger.Warning(
                "Callback rejected: certificate \"" + certificate.Subject +
                "\" (" + certificate.Thumbprint + ") is not the registered server certificate.");

            throw new SecurityTokenValidationException(
                "Callback rejected: the certificate is not the registered server certificate.");
        }

        /// <summary>
        /// Loads the registered server certificates as raw bytes, for comparison against the
        /// presented certificate's RawData.
        /// </summary>
        private byte[][] LoadRegisteredCertificates()
        {
            try
            {
                return _certMgr.LoadServerCertificates()
                    .Select(c => c.GetRawCertData())
                    .Where(raw => raw != null && raw.Length != 0)
                    .ToArray();
            }
            catch (Exception ex)
            {
                // If the registered certificates cannot be read, the callback is rejected
                // (fail closed).
                Logger.Exception(ex, "Callback rejected: failed to load the registered server certificates.");

                throw new SecurityTokenValidationException(
                    "Callback rejected: failed to load the registered server certificates.", ex);
            }
        }
    }
}
