/*
 * Exception for a CMS signature whose algorithm is not supported. It adds the algorithm's Oid to
 * the AlgorithmName inherited from its base and keeps the base's sender blame. Its constructors
 * only pass the message, inner exception or serialization data up to the base.
 */
using System;
using System.Runtime.Serialization;
using Zendedex.Exceptions;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
    [Serializable]
    public class AlgorithmNotSupportedCmsSignatureException : AlgorithmNotSupportedSignatureException
    {
        #region Properties

        public override ExceptionBlameType BlameType { get { return ExceptionBlameType.Sender; } }

        public System.Security.Cryptography.Oid Oid { get; set; }
        #endregion
        #region Constructors
        public AlgorithmNotSupportedCmsSignatureException() { }
        public AlgorithmNotSupportedCmsSignatureException(string message) : base(message) { }
        public AlgorithmNotSupportedCmsSignatureException(string message, Exception inner) : base(message, inner) { }
        protected AlgorithmNotSupportedCmsSignatureException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }

        #endregion
    }
}
