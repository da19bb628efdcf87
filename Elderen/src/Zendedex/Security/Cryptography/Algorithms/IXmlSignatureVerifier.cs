using System.Collections.Generic;
using System.Xml;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Verifies XML-DSig signatures, enveloped in the element or detached.
    /// </summary>
    public interface IXmlSignatureVerifier : ISignatureVerifier<XmlElement, ICertificate2>
    {
        /// <summary>
        /// Verifies the detached <paramref name="signature"/> over <paramref name="element"/>.
        /// </summary>
        SignatureVerificationResult VerifyXml(XmlElement signature, XmlElement element, IEnumerable<ICertificate2> certificates);
    }
}
