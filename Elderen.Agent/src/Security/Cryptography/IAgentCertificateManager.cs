using System.Collections.Generic;
using System.Collections.Immutable;
using Zendedex.Security;

namespace Elderen.Agent.Security.Cryptography
{
    /// <summary>
    /// Defines methods for managing the SDK server certificates required for authentication.
    /// </summary>
    public interface IAgentCertificateManager
    {
        /// <summary>
        /// Saves the server certificates.
        /// </summary>
        /// <param name="certificates">The certificates.</param>
        void SaveServerCertificates(IEnumerable<ICertificate2> certificates);

        /// <summary>
        /// Loads the server certificates.
        /// </summary>
        IImmutableList<ICertificate2> LoadServerCertificates();
    }
}
