/*
 * Declares a verifier that checks signatures over byte arrays using ICertificate2 keys. Its
 * VerifyCms overloads return a SignatureVerificationResult, either for the data alone or for a
 * separate signature checked against the data.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Zendedex.Security.Cryptography.Algorithms;

namespace Zendedex.Security.Cryptography.Algorithms
{
    public interface ICmsSignatureVerifier : ISignatureVerifier<byte[], ICertificate2>
    {

        /// <summary>
        /// Verifies the cms.
        /// </summary>
        /// <returns></returns>
        SignatureVerificationResult VerifyCms(byte[] data, IEnumerable<ICertificate2> certificates);

        /// <summary>
        /// Takes the signature as its own byte array, kept apart from the data it signs.
        /// </summary>
        SignatureVerificationResult VerifyCms(byte[] signature, byte[] data, IEnumerable<ICertificate2> certificates);
    }
}
