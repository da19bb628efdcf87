/*
 * Abstracts an X.509 certificate with its names, validity period, extensions and keys. In XML
 * signing, PrivateKey becomes the signing key and PublicKey checks signatures, while
 * NativeCertificate is cast to the platform certificate to fill KeyInfo.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security
{
    /// <summary>
    /// An X.509 certificate with its keys; <see cref="NativeCertificate"/> is the platform certificate it wraps.
    /// </summary>
    public interface ICertificate2
    {
        string FriendlyName { get; }
        bool HasPrivateKey { get; }
        X500DistinguishedName IssuerName { get; }
        string Issuer { get; }
        string Subject { get; }
        AsymmetricAlgorithm PrivateKey { get; }
        AsymmetricAlgorithm PublicKey { get; }
        string SerialNumber { get; }
        X500DistinguishedName SubjectName { get; }
        string Thumbprint { get; }
        /// <summary>
        /// Typed as object. XML signing casts it to the platform X509Certificate.
        /// </summary>
        object NativeCertificate { get; }
        DateTime NotBefore { get; }
        DateTime NotAfter { get; }
        X509ExtensionCollection Extensions { get; }

        byte[] GetRawCertData();
    }
}
