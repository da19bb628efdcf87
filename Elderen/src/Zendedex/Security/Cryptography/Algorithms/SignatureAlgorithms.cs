/*
 * Holds the shared identifiers for signature algorithms. For each of four RSA hash variants there
 * is a name and a Guid id; the CMS variants also have an Oid, and the XML variants have XML
 * Signature URIs for the algorithm and its digest. It also defines verifier names and ids and the
 * name comparer. The algorithm classes return these constants from Id, Name and
 * DigestAlgorithmName, and the providers match against them, so changing a value here changes what
 * lookups accept.
 */
using System;
using System.Collections.Immutable;

namespace Zendedex.Security.Cryptography.Algorithms
{
    public static class SignatureAlgorithms
    {
        #region Constants

        public const String CmsRsaSha1 = "sha1WithRSAEncryption";
        public static readonly Guid CmsRsaSha1Id = new Guid("82017f44-b589-4d9e-987c-08866297c774");
        /// <summary>
        /// The Oid pairs the dotted value with the CMS name as its friendly name, but OID lookups
        /// compare only the dotted value.
        /// </summary>
        public static readonly System.Security.Cryptography.Oid CmsRsaSha1Oid = new System.Security.Cryptography.Oid("1.2.840.113549.1.1.5", CmsRsaSha1);

        public const String CmsRsaSha256 = "sha256WithRSAEncryption";
        public static readonly Guid CmsRsaSha256Id = new Guid("1dab0850-69d7-42e7-a9dc-7fb3a2f90ac0");
        public static readonly System.Security.Cryptography.Oid CmsRsaSha256Oid = new System.Security.Cryptography.Oid("1.2.840.113549.1.1.11", CmsRsaSha256);

        public const String CmsRsaSha384 = "sha384WithRSAEncryption";
        public static readonly Guid CmsRsaSha384Id = new Guid("daadfaa2-94e9-463f-895a-dee1f70bd98a");
        public static readonly System.Security.Cryptography.Oid CmsRsaSha384Oid = new System.Security.Cryptography.Oid("1.2.840.113549.1.1.12", CmsRsaSha384);

        public const String CmsRsaSha512 = "sha512WithRSAEncryption";
        public static readonly Guid CmsRsaSha512Id = new Guid("9dbbf71a-2d78-466a-a1d4-a70d82fa163b");
        public static readonly System.Security.Cryptography.Oid CmsRsaSha512Oid = new System.Security.Cryptography.Oid("1.2.840.113549.1.1.13", CmsRsaSha512);

        #region Xml DSig Algorithms

        /// <summary>
        /// XML algorithms are named by their XML Signature URI rather than a short name. Each has
        /// its own Guid, separate from the CMS id for the same hash.
        /// </summary>
        public const String XmlRsaSha1 = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
        public static readonly Guid XmlRsaSha1Id = new Guid("bc4ebc42-acfc-4a51-90c3-4de2f09486d5");
        /// <summary>
        /// Digest URI returned by RsaSha1XmlSignatureAlgorithm.DigestAlgorithmName, distinct from
        /// the signature URI above it.
        /// </summary>
        public const String XmlSha1 = "http://www.w3.org/2000/09/xmldsig#sha1";

        public const String XmlRsaSha256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        public static readonly Guid XmlRsaSha256Id = new Guid("cca0ed19-c894-4e75-89b2-abad4d4634d2");
        public const String XmlSha256 = "http://www.w3.org/2001/04/xmlenc#sha256";

        public const String XmlRsaSha384 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
        public static readonly Guid XmlRsaSha384Id = new Guid("dd9f7db7-1db5-4d1a-b6aa-5f314cb4a813");
        public const String XmlSha384 = "http://www.w3.org/2001/04/xmldsig-more#sha384";

        public const String XmlRsaSha512 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
        public static readonly Guid XmlRsaSha512Id = new Guid("8dcf5ec9-b6f9-475d-a6b9-577c21001881");
        public const String XmlSha512 = "http://www.w3.org/2001/04/xmlenc#sha512";
        #endregion

        public const String XmlVerifier = "XmlVerifier";
        public const String CmsVerifier = "CmsVerifier";

        public static readonly Guid XmlVerifierId = new Guid("edb9e795-1cc2-468e-ba09-753471b8d1b9");
        public static readonly Guid CmsVerifierId = new Guid("29a69dde-51e1-4ff5-938a-1e49eb0d3b2b");

        /// <summary>
        /// Ordinal with case ignored, so names compare character by character without culture
        /// rules. It is used for XmlLookupByName and for the provider's name cache and search.
        /// </summary>
        public static readonly StringComparer AlgorithmNameComparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Maps only the RSA-SHA1 and RSA-SHA256 XML URIs to their ids; the 384 and 512 URIs are
        /// not keys here. Each Add returns a new immutable dictionary, which is why the calls are
        /// chained.
        /// </summary>
        public static readonly IImmutableDictionary<string, Guid> XmlLookupByName = ImmutableDictionary.Create<String, Guid>(AlgorithmNameComparer)
            .Add(XmlRsaSha1, XmlRsaSha1Id)
            .Add(XmlRsaSha256, XmlRsaSha256Id);

        public const String XmlSignatureElementName = "Signature";
        public const String XmlSignatureNamespaceName = "http://www.w3.org/2000/09/xmldsig#";
            
        #endregion
    }
}
