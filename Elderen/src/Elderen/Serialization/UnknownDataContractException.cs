/*
 * Serialization exception for a data contract that could not be resolved, keeping the contract's
 * XML qualified name in Name and putting it into the message as namespace and local name joined by
 * a colon.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Elderen.Serialization
{
    public class UnknownDataContractException : SerializationException
    {
        private XName _xName;
        public XName Name { get=>_xName; set => _xName=value; }
        public UnknownDataContractException() { }
        [System.Obsolete("Should use XName variant")]
        public UnknownDataContractException(string message) : base(message) { }
        /// <summary>
        /// For namespace urn:a and local name Order, the message reads "Unknown Data Contract
        /// urn:a:Order".
        /// </summary>
        public UnknownDataContractException(XName name) : base(string.Format(string.Format("Unknown Data Contract {0}:{1}", name.NamespaceName, name.LocalName))) 
        {
            _xName = name;
        }
        public UnknownDataContractException(XName name, System.Exception innerException) : base(string.Format("Unknown Data Contract {0}:{1}", name.NamespaceName, name.LocalName), innerException)
        {
            _xName = name;
        }
        /// <summary>
        /// Deserialization constructor. _xName is not read from info, so Name is null on an
        /// instance built this way.
        /// </summary>
        protected UnknownDataContractException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        [System.Obsolete("Should use XName variant")]
        public UnknownDataContractException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
