using System.Xml;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// An XML-DSig signature algorithm: signs an element with an enveloped signature and checks it.
    /// </summary>
    public interface IXmlSignatureAlgorithm : ISignatureAlgorithm<XmlElement, ICertificate2>
    {
        /// <summary>
        /// The XML-DSig URI of the digest method.
        /// </summary>
        string DigestAlgorithmName { get; }

        /// <summary>
        /// Signs <paramref name="element"/> and puts the Signature element in place of
        /// <paramref name="signatureElement"/>, or appends it to the element when that is null.
        /// </summary>
        XmlElement SignXml(XmlElement element, XmlElement signatureElement, ICertificate2 certificate);
    }
}
