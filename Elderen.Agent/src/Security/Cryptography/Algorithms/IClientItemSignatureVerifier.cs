using System;

namespace Elderen.Agent.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Defines the methods needed to check that a client item is valid.
    /// </summary>
    public interface IClientItemSignatureVerifier
    {
        /// <summary>
        /// Reload the client item signature verifier.
        /// </summary>
        void Reload();

        /// <summary>
        /// Determines whether the provided <paramref name="strXml" /> is valid for the specified client item
        /// <paramref name="itemId" />.
        /// </summary>
        /// <param name="itemId">The client item identifier.</param>
        /// <param name="strXml">The XML content of the client item.</param>
        /// <param name="detachedSignaturesXml">The detached signatures XML.</param>
        /// <returns>
        ///   <c>true</c> if the client item is valid; otherwise, <c>false</c>.
        /// </returns>
        bool IsValidClientItem(Guid itemId, string strXml, string detachedSignaturesXml = null);
    }
}
