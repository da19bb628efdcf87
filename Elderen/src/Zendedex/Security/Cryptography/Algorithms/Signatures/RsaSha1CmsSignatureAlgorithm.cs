/*
 * Fixes the CMS signing identity for sha1WithRSAEncryption: its id, its export name reused as
 * Name, and the OID that CmsSignatureAlgorithmBase sets as the digest when signing.
 */
using System;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
   public class RsaSha1CmsSignatureAlgorithm
      : CmsSignatureAlgorithmBase
   {
      public const string ExportName = "sha1WithRSAEncryption";

      public override Guid Id => SignatureAlgorithms.CmsRsaSha1Id;
      public override string Name => ExportName;
      public override System.Security.Cryptography.Oid Oid => SignatureAlgorithms.CmsRsaSha1Oid;
   }
}
