/*
 * Makes and checks enveloped XML-DSig signatures over a whole element. A subclass supplies the
 * signature-method URI (Name) and the digest URI. Signing builds a SignedXml with exclusive
 * canonicalization and an enveloped-signature transform, and signs with the certificate's private
 * key. It embeds the certificate in KeyInfo. Verification finds or receives a Signature element
 * and first checks that its SignatureMethod equals Name. It then accepts the signature if any
 * supplied certificate's public key checks it, and throws a SignatureException subtype otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
    /// <summary>
    /// XML-DSig over a whole element: an enveloped RSA signature whose signature method is
    /// <see cref="Name"/> and whose digest method is <see cref="DigestAlgorithmName"/>.
    /// </summary>
    public abstract class XmlSignatureAlgorithmBase : SignatureAlgorithmBase<XmlElement, ICertificate2>, IXmlSignatureAlgorithm
    {
        /// <summary>
        /// Same export name as XmlSignatureVerifier, since both use
        /// SignatureAlgorithms.XmlVerifier.
        /// </summary>
        public const String ExportName = SignatureAlgorithms.XmlVerifier;

        public abstract string DigestAlgorithmName { get; }

        /// <summary>
        /// Returns the Signature element; when not detached it is also appended to the element.
        /// </summary>
        public override object Sign(XmlElement data, ICertificate2 key, bool detached)
        {
            // When detached, only the signature is returned and data is left as it was. Otherwise
            // SignXml with a null target appends the signature to data itself.
            return detached ? ComputeSignature(data, key) : SignXml(data, null, key);
        }

        public XmlElement SignXml(XmlElement element, XmlElement signatureElement, ICertificate2 certificate)
        {
            // The signature comes from a separate document built by SignedXml, so ImportNode is
            // needed before it can be appended to the element's own document.
            XmlElement signature = ComputeSignature(element, certificate);
            (signatureElement ?? element).AppendChild(element.OwnerDocument.ImportNode(signature, true));
            // Returns the element SignedXml built, not the imported copy that was placed in the
            // tree.
            return signature;
        }

        protected XmlElement ComputeSignature(XmlElement element, ICertificate2 certificate)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            // The certificate must carry a private key, because it becomes the signing key.
            var signedXml = new SignedXml(element) { SigningKey = certificate.PrivateKey };
            // Name must be an XML-DSig signature-method URI that SignedXml recognises, for example
            // an RSA-SHA256 URI.
            signedXml.SignedInfo.SignatureMethod = Name;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;

            // The enveloped transform strips the Signature element before digesting, so a
            // signature placed inside the signed element does not invalidate itself. Exclusive
            // c14n then normalizes the content.
            var reference = new Reference(string.Empty) { DigestMethod = DigestAlgorithmName };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);

            var keyInfo = new KeyInfo();
            // NativeCertificate is cast to the platform X509Certificate. A certificate wrapping
            // another type fails here with an InvalidCastException.
            keyInfo.AddClause(new KeyInfoX509Data((System.Security.Cryptography.X509Certificates.X509Certificate)certificate.NativeCertificate));
            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();
            return signedXml.GetXml();
        }

        /// <summary>
        /// Verifies the signature enveloped in <paramref name="data"/>.
        /// </summary>
        public override void Verify(XmlElement data, IEnumerable<ICertificate2> keys)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            // GetElementsByTagName searches all descendants, so the first Signature in the
            // XML-DSig namespace anywhere under data is used. A missing one throws
            // NotFoundSignatureException.
            var signature = data.GetElementsByTagName(SignatureAlgorithms.XmlSignatureElementName, SignedXml.XmlDsigNamespaceUrl)
                .OfType<XmlElement>().FirstOrDefault()
                ?? throw new NotFoundSignatureException("The element has no XML signature.");
            Verify(signature, data, keys);
        }

        /// <summary>
        /// Verifies <paramref name="signature"/> (a Signature element) over <paramref name="data"/>
        /// against any of the keys.
        /// </summary>
        public override void Verify(object signature, XmlElement data, IEnumerable<ICertificate2> keys)
        {
            // A non-XmlElement signature is an argument error. Null fails this type test too.
            if (!(signature is XmlElement signatureElement)) throw new ArgumentException("signature must be an XmlElement", nameof(signature));
            if (keys == null) throw new ArgumentNullException(nameof(keys));

            var signedXml = new SignedXml(data);
            signedXml.LoadXml(signatureElement);

            // Checking the method first gives a clear AlgorithmNotSupportedSignatureException
            // instead of a verification under the wrong algorithm.
            if (!SignatureAlgorithms.AlgorithmNameComparer.Equals(signedXml.SignedInfo.SignatureMethod, Name))
            {
                throw new AlgorithmNotSupportedSignatureException($"The signature method \"{signedXml.SignedInfo.SignatureMethod}\" is not \"{Name}\".");
            }

            // An empty key list makes Any false, so it always ends in the SignatureException
            // below.
            if (!keys.Any(k => signedXml.CheckSignature(k.PublicKey)))
            {
                throw new SignatureException("The XML signature does not verify with any of the certificates.");
            }
        }
    }
}
