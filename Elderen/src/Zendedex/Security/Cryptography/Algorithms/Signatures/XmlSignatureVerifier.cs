/*
 * Verifies XML-DSig signatures without the caller knowing the algorithm. It loads the Signature
 * element and asks the provider for the IXmlSignatureAlgorithm named by its SignatureMethod. That
 * algorithm then does the check. Outcomes come back as a SignatureVerificationResult, which
 * carries the signature, the algorithm name and id, and any exception. Failures inside
 * verification are logged at Verbose and returned rather than thrown. Only a missing data argument
 * or a signature object of the wrong type throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Xml;
using Zendedex.Logging;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
    /// <summary>
    /// Verifies XML-DSig signatures with the algorithm their SignatureMethod names.
    /// </summary>
    public class XmlSignatureVerifier : IXmlSignatureVerifier
    {
        public const string ExportName = SignatureAlgorithms.XmlVerifier;

        protected readonly IApplicationLog _log;

        protected readonly ISignatureAlgorithmProvider _signatures;

        /// <summary>
        /// Fixed at 0 for this verifier.
        /// </summary>
        public int Priority => 0;

        /// <summary>
        /// Matched with the algorithm-name comparer. It includes the export name, so the verifier
        /// can also be asked for by its own name.
        /// </summary>
        public IImmutableSet<string> CanVerifyAlgorithmNames { get; } = ImmutableHashSet.CreateRange(
            SignatureAlgorithms.AlgorithmNameComparer, new[]
            {
                SignatureAlgorithms.XmlRsaSha1,
                SignatureAlgorithms.XmlRsaSha256,
                SignatureAlgorithms.XmlRsaSha384,
                SignatureAlgorithms.XmlRsaSha512,
                ExportName
            });

        /// <summary>
        /// The ids that correspond to the names above, one per RSA digest plus the verifier's own
        /// id.
        /// </summary>
        public IImmutableSet<Guid> CanVerifyAlgorithmIds { get; } = ImmutableHashSet.CreateRange(new[]
        {
            SignatureAlgorithms.XmlRsaSha1Id,
            SignatureAlgorithms.XmlRsaSha256Id,
            SignatureAlgorithms.XmlRsaSha384Id,
            SignatureAlgorithms.XmlRsaSha512Id,
            SignatureAlgorithms.XmlVerifierId
        });

        /// <summary>
        /// Both dependencies are required. The log records failures, and the provider maps a
        /// SignatureMethod to an algorithm.
        /// </summary>
        public XmlSignatureVerifier(IApplicationLog log, ISignatureAlgorithmProvider signatures)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _signatures = signatures ?? throw new ArgumentNullException(nameof(signatures));
        }

        /// <summary>
        /// Verifies the signature enveloped in <paramref name="data"/>; a missing one gives a result that is not Found.
        /// </summary>
        public SignatureVerificationResult Verify(XmlElement data, IEnumerable<ICertificate2> keys)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            var signature = data.GetElementsByTagName(SignatureAlgorithms.XmlSignatureElementName, SignedXml.XmlDsigNamespaceUrl)
                .OfType<XmlElement>().FirstOrDefault();
            // A missing signature is not an error here: the result has no signature, no algorithm
            // and no exception.
            if (signature == null)
            {
                return new SignatureVerificationResult(null, string.Empty, Guid.Empty, null);
            }
            return VerifyXml(signature, data, keys);
        }

        public SignatureVerificationResult Verify(object signature, XmlElement data, IEnumerable<ICertificate2> keys)
        {
            // The type check sits outside VerifyXml's try block, so a wrong signature type throws
            // instead of becoming a failed result.
            if (!(signature is XmlElement signatureElement)) throw new ArgumentException("The signature for XML signature verification must be an XmlElement", nameof(signature));
            return VerifyXml(signatureElement, data, keys);
        }

        public SignatureVerificationResult VerifyXml(XmlElement signature, XmlElement element, IEnumerable<ICertificate2> certificates)
        {
            // These start empty and are set only once the algorithm is found. A failed result
            // therefore shows whether lookup had succeeded.
            string algName = string.Empty;
            Guid algId = Guid.Empty;
            try
            {
                var signedXml = new SignedXml(element);
                signedXml.LoadXml(signature);
                // The SignatureMethod URI read from the signature picks the algorithm, so the data
                // decides which implementation runs.
                var algorithm = _signatures.GetAlgorithm<IXmlSignatureAlgorithm>(signedXml.SignedInfo.SignatureMethod);
                algName = algorithm.Name;
                algId = algorithm.Id;
                // Failure is reported by throwing, as XmlSignatureAlgorithmBase does. Reaching the
                // next line means the signature verified.
                algorithm.Verify(signature, element, certificates);
                // A null exception in the result marks success.
                return new SignatureVerificationResult(signature, algName, algId, null);
            }
            catch (Exception exn)
            {
                // Every exception is caught, including a null element rejected by SignedXml, and
                // is handed back in the result.
                _log.Exception(exn, System.Diagnostics.TraceEventType.Verbose, "XML signature verification failed.");
                return new SignatureVerificationResult(signature, algName, algId, exn);
            }
        }
    }
}
