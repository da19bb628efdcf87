/*
 * Event data for resolving a qualified XML name to a CLR type. The name is fixed at construction,
 * and a handler sets XmlType. XmlType stays null if no handler supplies one.
 */
using System;

namespace Elderen.Serialization {
    public class XmlTypeResolveEventArgs : EventArgs
    {

        public System.Xml.XmlQualifiedName QualifiedName { get { return _qualifiedName; } }
        public Type XmlType { get { return _xmlType; } set { _xmlType = value; } }

        public XmlTypeResolveEventArgs(System.Xml.XmlQualifiedName qualName)
        {
            _qualifiedName = qualName;
        }

        private Type _xmlType = null;
        /// <summary>
        /// The default value is replaced in the constructor.
        /// </summary>
        private System.Xml.XmlQualifiedName _qualifiedName = new System.Xml.XmlQualifiedName();
    }
}
