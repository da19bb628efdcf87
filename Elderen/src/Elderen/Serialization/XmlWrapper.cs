using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Elderen.Serialization
{
    /// <summary>
    /// Carries an XML document as an encoded string, so the contract holding it need not know
    /// the document's types.
    /// </summary>
    [Serializable]
    [XmlSchemaProvider("GenerateSchema")]
    public class XmlWrapper : IXmlSerializable
    {
        public static XmlQualifiedName GenerateSchema(XmlSchemaSet xs)
        {
            return new XmlQualifiedName("XmlWrapper", "http://www.w3.org/2001/XMLSchema");
        }

        public XmlWrapper()
        {
        }

        public XmlWrapper(string xml)
        {
            Xml = xml;
        }

        public string Xml { get; set; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            Xml = reader.ReadElementContentAsString();
        }

        public void WriteXml(XmlWriter writer)
        {
            // A null document writes no content and reads back as an empty string.
            if (Xml != null)
                writer.WriteString(Xml);
        }
    }
}
