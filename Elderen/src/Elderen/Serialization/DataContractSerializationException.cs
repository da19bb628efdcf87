using System;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Serialization
{
    /// <summary>
    /// A data contract name that could not be mapped to a type; resolution handlers set
    /// ResolvedType.
    /// </summary>
    public class DataContractSerializationException : SerializationException
    {
        private readonly XmlQualifiedName _qnRoot;

        public DataContractSerializationException(string rootName, string rootNamespace)
            : base(string.Format("Unable to resolve Data Contract {0} in Namespace {1}", rootName, rootNamespace))
        {
            _qnRoot = new XmlQualifiedName(rootName, rootNamespace);
        }

        public XmlQualifiedName RootQualifiedName { get { return _qnRoot; } }
        /// <summary>Nothing here knows the actual name; callers fall back to the root name.</summary>
        public XmlQualifiedName ActualQualifiedName { get { return XmlQualifiedName.Empty; } }
        public Type ResolvedType { get; set; }
        public bool IsResolved { get { return ResolvedType != null; } }
    }
}
