using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// A signature algorithm was not found or is not usable; names the algorithm asked for.
    /// </summary>
    [Serializable]
    public class SignatureAlgorithmException : SignatureException
    {
        public Guid AlgorithmId { get; set; }

        public string AlgorithmName { get; set; }

        [field: NonSerialized]
        public Oid Oid { get; set; }

        public SignatureAlgorithmException() { }
        public SignatureAlgorithmException(string message) : base(message) { }
        public SignatureAlgorithmException(string message, Exception inner) : base(message, inner) { }
        protected SignatureAlgorithmException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
