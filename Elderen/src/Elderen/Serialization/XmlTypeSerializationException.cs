/*
 * SerializationException that records the qualified XML name that failed to resolve. Its
 * constructors accept the name as separate strings, an XmlQualifiedName or an XName. The message
 * either comes from a wrapped exception or names the type. XmlSerializerFactoryEx throws it when a
 * name maps to no type.
 */
using System;

namespace Elderen.Serialization {
    public class XmlTypeSerializationException : System.Runtime.Serialization.SerializationException {

        public System.Xml.XmlQualifiedName RootQualifiedName { get { return _qnRoot; } }
        /// <summary>
        /// Both accessors read from the stored qualified name, so they match whichever form the
        /// constructor received.
        /// </summary>
        public string RootName { get { return _qnRoot.Name; } }
        public string RootNamespace { get { return _qnRoot.Namespace; } }


        public XmlTypeSerializationException(System.Runtime.Serialization.SerializationException inner, string rootName, string rootNamespace)
            : base(inner.Message, inner) {
            _qnRoot = new System.Xml.XmlQualifiedName(rootName, rootNamespace);
        }

        public XmlTypeSerializationException(string rootName, string rootNamespace)
            : base(string.Format("Unable to resolve Xml Type {0} in Namespace {1}", rootName, rootNamespace)) {
            _qnRoot = new System.Xml.XmlQualifiedName(rootName, rootNamespace);
        }

        public XmlTypeSerializationException(System.Runtime.Serialization.SerializationException inner, System.Xml.XmlQualifiedName QualName)
            : base(inner.Message, inner) {
            // Copies the name and namespace into a new XmlQualifiedName instead of keeping the
            // caller's object.
            _qnRoot = new System.Xml.XmlQualifiedName(QualName.Name, QualName.Namespace);
        }

        public XmlTypeSerializationException(System.Xml.XmlQualifiedName QualName)
            : base(string.Format("Unable to resolve Xml Type {0}", QualName.ToString())) {
            _qnRoot = new System.Xml.XmlQualifiedName(QualName.Name, QualName.Namespace);
        }

        public XmlTypeSerializationException(System.Xml.Linq.XName QualName)
            : base(string.Format("Unable to resolve Xml Type {0}", QualName.ToString())) {
            // An XName's LocalName and NamespaceName become the stored name and namespace.
            _qnRoot = new System.Xml.XmlQualifiedName(QualName.LocalName, QualName.NamespaceName);
        }

        public XmlTypeSerializationException(string Message, System.Xml.XmlQualifiedName QualName)
            : base(Message) {
            _qnRoot = new System.Xml.XmlQualifiedName(QualName.Name, QualName.Namespace);
        }

        private System.Xml.XmlQualifiedName _qnRoot = new System.Xml.XmlQualifiedName();
    }

}
