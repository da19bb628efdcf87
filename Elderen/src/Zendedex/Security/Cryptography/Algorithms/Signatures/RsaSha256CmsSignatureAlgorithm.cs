/*
 * Fixes the CMS signing identity for sha256WithRSAEncryption: its id, the export name returned as
 * Name, and the OID that CmsSignatureAlgorithmBase sets as the digest when signing.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
   public class RsaSha256CmsSignatureAlgorithm
      : CmsSignatureAlgorithmBase
   {
      public const string ExportName = "sha256WithRSAEncryption";

      public override Guid Id => SignatureAlgorithms.CmsRsaSha256Id;
      public override string Name => ExportName;
      public override Oid Oid => SignatureAlgorithms.CmsRsaSha256Oid;
   }
}
