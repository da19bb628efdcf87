/*
 * Verifies CMS signatures and reports the outcome as a SignatureVerificationResult instead of
 * throwing for signature problems. Both entry points give VerifySignedCms a function that decodes
 * the message, detached or embedded. That method runs the function, requires exactly one signer,
 * and finds the algorithm for the signer's digest OID through the provider. It then lets that
 * algorithm check the signature. Argument errors still throw, but anything raised once the message
 * is being built comes back inside the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using Zendedex.Logging;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
   public class CmsSignatureVerifier
      : ICmsSignatureVerifier
   {
      public const string ExportName = "CmsVerifier";

      protected readonly IApplicationLog _log;
      protected readonly ISignatureAlgorithmProvider _signatures;
      public int Priority => 0;

      /// <summary>
      /// Names are matched with SignatureAlgorithms.AlgorithmNameComparer. The verifier's own
      /// export name is listed alongside the two RSA names.
      /// </summary>
      public IImmutableSet<string> CanVerifyAlgorithmNames { get; } = ImmutableHashSet.CreateRange(
         SignatureAlgorithms.AlgorithmNameComparer, new string[]
         {
            "sha1WithRSAEncryption",
            "sha256WithRSAEncryption",
            ExportName
         });

      public IImmutableSet<Guid> CanVerifyAlgorithmIds { get; } = ImmutableHashSet.CreateRange(new Guid[]
      {
         SignatureAlgorithms.CmsRsaSha1Id,
         SignatureAlgorithms.CmsRsaSha256Id,
         SignatureAlgorithms.CmsVerifierId
      });

      public CmsSignatureVerifier(IApplicationLog log, ISignatureAlgorithmProvider signatures)
      {
         this._log = log ?? throw new ArgumentNullException(nameof(log));
         this._signatures = signatures ?? throw new ArgumentNullException(nameof(signatures));
      }

      protected SignerInfo FindSignature(SignedCms signedCms)
      {
         // No signers, or a missing collection, throws NotFoundSignatureException, which is
         // handled separately below. Two or more signers are rejected as unsupported.
         return signedCms.SignerInfos?.Count switch
         {
            null or 0 => throw new NotFoundSignatureException(),
            1 => signedCms.SignerInfos[0],
            _ => throw new AlgorithmNotSupportedCmsSignatureException("We don't support multiple CMS signatures at this time."),
         };
      }

      protected SignatureVerificationResult VerifySignedCms(Func<SignedCms> signedCmsFunc, IEnumerable<ICertificate2> certificates)
      {
         if (signedCmsFunc == null) throw new ArgumentNullException(nameof(signedCmsFunc));
         if (certificates == null) throw new ArgumentNullException(nameof(certificates));
         if (!certificates.Any()) throw new ArgumentException("certificates must have at least one certificate", nameof(certificates));

         // Initialised before the try so that a failure after the algorithm lookup still reports
         // the algorithm's name and id. Earlier failures report empty values.
         var algName = string.Empty;
         var algId = Guid.Empty;
         SignerInfo signerInfo = null;
         try
         {
            // The message is built inside the try, so decode errors also become failed results
            // rather than exceptions.
            var signedCms = signedCmsFunc()
               ?? throw new SignatureException("The function provided to build a SignedCms returned null");

            signerInfo = this.FindSignature(signedCms);
            var digMeth = signerInfo.DigestAlgorithm;

            ICmsSignatureAlgorithm sigAlgo;
            try
            {
               // The algorithm is chosen by the signer's digest OID. A provider miss is rewrapped
               // as AlgorithmNotSupportedCmsSignatureException, carrying that OID and its friendly
               // name.
               sigAlgo = _signatures.GetAlgorithm<ICmsSignatureAlgorithm>(digMeth);
            }
            catch (SignatureAlgorithmException exn)
            {
               throw new AlgorithmNotSupportedCmsSignatureException($"Don't know how to verify signature with OID \"{digMeth.Value}\" \"{digMeth.FriendlyName}\"", exn)
               {
                  AlgorithmName = digMeth.FriendlyName,
                  Oid = digMeth
               };
            }

            algName = sigAlgo.Name;
            algId = sigAlgo.Id;

            // Throws on a bad signature; the catch below turns that into a result carrying the
            // signer and the exception.
            sigAlgo.VerifySignedCms(signedCms, certificates);
            return new SignatureVerificationResult(signerInfo, algName, algId);
         }
         catch (NotFoundSignatureException exn)
         {
            // A missing signature is logged at Verbose and returned with a null signer and no
            // exception attached.
            this._log.Exception(exn, TraceEventType.Verbose, "No signature found validating CMS.");
            return new SignatureVerificationResult(signerInfo: null, algorithmName: algName, algorithmId: algId);
         }
         catch (Exception exn)
         {
            return new SignatureVerificationResult(signerInfo: signerInfo, algorithmName: algName, algorithmId: algId, exn);
         }
      }

      public SignatureVerificationResult VerifyCms(byte[] signature, byte[] data, IEnumerable<ICertificate2> certificates)
      {
         if (signature == null) throw new ArgumentNullException(nameof(signature));
         if (data == null) throw new ArgumentNullException(nameof(data));

         return VerifySignedCms(() =>
         {
            var contentInfo = new ContentInfo(data);
            var signedCms = new SignedCms(contentInfo, true);
            signedCms.Decode(signature);

            return signedCms;
         }, certificates);
      }

      public SignatureVerificationResult VerifyCms(byte[] data, IEnumerable<ICertificate2> certificates)
      {
         // data is not null-checked here; whatever Decode throws for it becomes a failed result.
         return VerifySignedCms(() =>
         {
            // Embedded CMS with source data
            var signedCms = new SignedCms();
            signedCms.Decode(data);

            return signedCms;
         }, certificates);
      }

      public SignatureVerificationResult Verify(byte[] data, IEnumerable<ICertificate2> keys)
      {
         return VerifyCms(data, keys);
      }

      public SignatureVerificationResult Verify(object signature, byte[] data, IEnumerable<ICertificate2> keys)
      {
         // Unlike failures inside verification, a signature that is not a byte[] throws
         // ArgumentException instead of producing a result.
         if (!(signature is byte[] bsig)) throw new ArgumentException("The signature for CMS signature verification must be byte[]", nameof(signature));

         return VerifyCms(bsig, data, keys);
      }
   }
}
