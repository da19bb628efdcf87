/*
 * A distinct SignatureAlgorithmException subtype that carries only a message and an optional inner
 * exception.
 */
using System;

namespace Zendedex.Security.Cryptography.Algorithms
{
    [Serializable]
    public class UnknownSignatureAlgorithmException : SignatureAlgorithmException
    {
        public UnknownSignatureAlgorithmException()
        {
        }

        public UnknownSignatureAlgorithmException(string message) : base(message)
        {
        }

        public UnknownSignatureAlgorithmException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor, called when a serialized instance is rebuilt.
        /// </summary>
        protected UnknownSignatureAlgorithmException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
