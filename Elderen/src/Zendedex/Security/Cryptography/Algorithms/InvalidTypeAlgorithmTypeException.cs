using System;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Exception thrown when the
    /// implementation has not supported  the kind of key type provided
    /// </summary>
    [Serializable]
    public class InvalidTypeAlgorithmTypeException : SignatureAlgorithmException
    {
        /// <summary>
        /// Settable so the throwing code can attach the algorithm after construction; it is not
        /// carried by the serialization constructor.
        /// </summary>
        public ISignatureAlgorithm Algorithm { get; set; }

        public InvalidTypeAlgorithmTypeException()
        {
        }

        public InvalidTypeAlgorithmTypeException(string message) : base(message)
        {
        }

        public InvalidTypeAlgorithmTypeException(string message, Exception inner) : base(message, inner)
        {
        }

        protected InvalidTypeAlgorithmTypeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
