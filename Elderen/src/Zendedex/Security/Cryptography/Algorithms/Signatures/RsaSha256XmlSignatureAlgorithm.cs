/*
 * Describes the XML RSA-SHA256 signature algorithm by supplying its id, name and digest URI from
 * SignatureAlgorithms to XmlSignatureAlgorithmBase.
 */
using System;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
    public class RsaSha256XmlSignatureAlgorithm : XmlSignatureAlgorithmBase
    {
        #region Constants

        public new const String ExportName = SignatureAlgorithms.XmlRsaSha256;
        #endregion

        #region Properties

        public override Guid Id { get { return SignatureAlgorithms.XmlRsaSha256Id; } }

        /// <summary>
        /// Returning ExportName keeps the lookup name and the exported constant the same string.
        /// </summary>
        public override string Name { get { return ExportName; } }

        public override string DigestAlgorithmName { get { return SignatureAlgorithms.XmlSha256; } }
        #endregion
    }
}
