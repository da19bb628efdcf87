/*
 * Signature exception for an unsupported algorithm, blamed on the sender, with an optional
 * AlgorithmName that the thrower sets through its property. The constructors forward to
 * SignatureException; the protected one is the serialization constructor used when the exception
 * is deserialized.
 */
using System;
using System.Runtime.Serialization;
using Zendedex.Exceptions;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
    [Serializable]
    public class AlgorithmNotSupportedSignatureException : SignatureException
    {
        #region Properties

        public override ExceptionBlameType BlameType { get { return ExceptionBlameType.Sender; } }

        public String AlgorithmName { get; set; }
        #endregion
        #region Constructors
        public AlgorithmNotSupportedSignatureException() { }
        public AlgorithmNotSupportedSignatureException(string message) : base(message) { }
        public AlgorithmNotSupportedSignatureException(string message, Exception inner) : base(message, inner) { }
        protected AlgorithmNotSupportedSignatureException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }

        #endregion
    }
}
