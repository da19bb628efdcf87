/*
 * Sealed variant of XmlWrapper for XML serialization. [XmlSchemaProvider] makes XmlSerializer call
 * GenerateSchema to get the schema type name, and the copy constructor carries over another
 * wrapper's Xml.
 */
namespace Elderen.Serialization {
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Runtime.InteropServices;

    

    // Version 2 of our Xml Wrapper Class

    [Serializable]
    [XmlSchemaProvider("GenerateSchema")]
    [Guid("7b3927de-95e9-4b8c-b838-196523325d86")]
    public sealed class XmlWrapper2 : XmlWrapper
    {
        /// <summary>
        /// Hides the base method with `new`. It returns the name XmlWrapper2 in the XML Schema
        /// namespace and adds nothing to the schema set.
        /// </summary>
        public new static XmlQualifiedName GenerateSchema(XmlSchemaSet xs)
        {
            return new XmlQualifiedName(
				"XmlWrapper2",
                "http://www.w3.org/2001/XMLSchema");
        }
        public XmlWrapper2()
            : base()
        { ;}

        public XmlWrapper2(XmlWrapper inner)
            : base()
        {
            // Copies only the Xml value from inner. The rest of the new object keeps the base
            // constructor's defaults.
            base.Xml = inner.Xml;
        }
    }
}
