/*
 * The base exception for signature failures, serializable through the standard constructor.
 * Through ISenderReceiverException it reports which side is to blame.
 */
using System;
using System.Runtime.Serialization;
using Zendedex.Exceptions;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// A signature could not be made or verified.
    /// </summary>
    [Serializable]
    public class SignatureException : Exception, ISenderReceiverException
    {
        /// <summary>
        /// Defaults to Receiver. The getter is virtual, so subclasses can report a different blame.
        /// </summary>
        public virtual ExceptionBlameType BlameType { get { return ExceptionBlameType.Receiver; } }

        public SignatureException() { }
        public SignatureException(string message) : base(message) { }
        public SignatureException(string message, Exception inner) : base(message, inner) { }
        protected SignatureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
