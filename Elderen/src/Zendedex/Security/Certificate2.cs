/*
 * Presents an X509Certificate2 through ICertificate2: every property and both methods read the one
 * certificate given to the constructor at each call. Nothing is cached or copied here, so any
 * change made to that certificate object shows through.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security
{
    public class Certificate2 : ICertificate2
    {
        /// <summary>
        /// The one certificate that every member reads; nothing in this class disposes it.
        /// </summary>
        private readonly X509Certificate2 _certificate;

        public string FriendlyName => _certificate.FriendlyName;

        public bool HasPrivateKey => _certificate.HasPrivateKey;

        public X500DistinguishedName IssuerName => _certificate.IssuerName;

        public string Issuer => _certificate.Issuer;

        public string Subject => _certificate.Subject;

        public AsymmetricAlgorithm PrivateKey => _certificate.PrivateKey;

        /// <summary>
        /// Returns the key object taken from the certificate's PublicKey, not the PublicKey object
        /// itself.
        /// </summary>
        public AsymmetricAlgorithm PublicKey => _certificate.PublicKey.Key;

        public string SerialNumber => _certificate.SerialNumber;

        public X500DistinguishedName SubjectName => _certificate.SubjectName;

        public string Thumbprint => _certificate.Thumbprint;

        /// <summary>
        /// Hands back the wrapped X509Certificate2 itself, typed as object, for callers that need
        /// the framework type.
        /// </summary>
        public object NativeCertificate => _certificate;

        public DateTime NotBefore => _certificate.NotBefore;


        public DateTime NotAfter => _certificate.NotAfter;


        public X509ExtensionCollection Extensions => _certificate.Extensions;

        public Certificate2(X509Certificate2 certificate)
        {
            _certificate = certificate;
        }

        public byte[] GetRawCertData()
        {
            return _certificate.GetRawCertData();
        }

        public byte[] Export(X509ContentType contentType, string password)
        {
            return _certificate.Export(contentType, password);
        }

    }
}
