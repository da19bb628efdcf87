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
        private XmlQualifiedName _qnRoot = new XmlQualifiedName();
        private XmlQualifiedName _qnActual = new XmlQualifiedName();

        public DataContractSerializationException(string rootName, string rootNamespace)
            : base(string.Format("Unable to resolve Data Contract {0} in Namespace {1}", rootName, rootNamespace))
        {
            _qnRoot = new XmlQualifiedName(rootName, rootNamespace);
        }

        public XmlQualifiedName RootQualifiedName { get { return _qnRoot; } }
        public XmlQualifiedName ActualQualifiedName { get { return _qnActual; } }
        public Type ResolvedType { get; set; }
        public bool IsResolved { get { return ResolvedType != null; } }
    }
}
