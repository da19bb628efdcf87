/*
 * Signature exception that carries no data of its own and overrides BlameType from
 * SignatureException to blame the sender. Its four constructors forward to the base, and the
 * protected one restores the exception from serialized data.
 */
using System;
using System.Runtime.Serialization;
using Zendedex.Exceptions;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
    [Serializable]
    public class NotFoundSignatureException : SignatureException
    {
        #region Properties

        public override ExceptionBlameType BlameType { get { return ExceptionBlameType.Sender; } }
        #endregion
        #region Constructors
        public NotFoundSignatureException() { }

        public NotFoundSignatureException(string message) : base(message) { }

        public NotFoundSignatureException(string message, Exception inner) : base(message, inner) { }

        protected NotFoundSignatureException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }

        #endregion
    }
}
