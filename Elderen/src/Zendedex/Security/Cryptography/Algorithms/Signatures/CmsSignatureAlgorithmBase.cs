/*
 * Signs data as CMS SignedData with a certificate, and verifies CMS signatures against supplied
 * certificates; subclasses provide only the id, name and digest OID. Signing wraps the data,
 * detached or not, and returns the encoded message. Verification decodes either a detached
 * signature plus data or an embedded message, then checks the signature. The generic Sign and
 * Verify overrides route to these CMS methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
   public abstract class CmsSignatureAlgorithmBase
      : SignatureAlgorithmBase<byte[], ICertificate2>
      , ICmsSignatureAlgorithm
   {
      public abstract Oid Oid { get; }

      public override object Sign(byte[] data, ICertificate2 key, bool detached)
      {
         return SignCms(data, key, detached);
      }

      public byte[] SignCms(byte[] data, ICertificate2 certificate, bool detached)
      {
         var contentInfo = new ContentInfo(data);
         var signedCms = new SignedCms(contentInfo, detached);

         // The certificate's NativeCertificate must be an X509Certificate2 with a usable private
         // key, or the cast or the signing fails.
         var cert = (System.Security.Cryptography.X509Certificates.X509Certificate2)certificate.NativeCertificate;
         var cmsSigner = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, cert);
         cmsSigner.DigestAlgorithm = this.Oid;
         // No certificates are embedded in the message, so a verifier must supply the signer's
         // certificate itself.
         cmsSigner.IncludeOption = X509IncludeOption.None;
         // silent: true suppresses any prompt for key access; a key that needs one makes signing
         // fail instead.
         signedCms.ComputeSignature(cmsSigner, silent: true);

         return signedCms.Encode();
      }

      public void VerifySignedCms(SignedCms signedCms, IEnumerable<ICertificate2> certificates)
      {
         if (signedCms == null) throw new ArgumentNullException(nameof(signedCms));
         if (certificates == null) throw new ArgumentNullException(nameof(certificates));
         if (!certificates.Any()) throw new ArgumentException("certificates must have at least one certificate", nameof(certificates));

         var coll = new X509Certificate2Collection(certificates.Select(c => (X509Certificate2)c.NativeCertificate).ToArray());
         // verifySignatureOnly checks the signature against the supplied certificates without
         // validating their chains. A failure is signalled by an exception, not by a return value.
         signedCms.CheckSignature(coll, verifySignatureOnly: true);
      }

      public void VerifyCms(byte[] signature, byte[] data, IEnumerable<ICertificate2> certificates)
      {
         if (signature == null) throw new ArgumentNullException(nameof(signature));
         if (data == null) throw new ArgumentNullException(nameof(data));

         var contentInfo = new ContentInfo(data);
         var signedCms = new SignedCms(contentInfo, true);
         signedCms.Decode(signature);

         VerifySignedCms(signedCms, certificates);
      }

      public void VerifyCms(byte[] data, IEnumerable<ICertificate2> certificates)
      {
         if (data == null) throw new ArgumentNullException(nameof(data));

         // Embedded CMS with source data
         var signedCms = new SignedCms();
         signedCms.Decode(data);

         VerifySignedCms(signedCms, certificates);
      }

      public override void Verify(byte[] data, IEnumerable<ICertificate2> keys)
      {
         VerifyCms(data, keys);
      }

      public override void Verify(object signature, byte[] data, IEnumerable<ICertificate2> keys)
      {
         if (!(signature is byte[] bsig)) throw new ArgumentException("signature must be a byte array", nameof(signature));

         VerifyCms(bsig, data, keys);
      }
   }
}
