/*
 * Wraps a string so XmlSerializer writes it as a CDATA section and reads it back from text, CDATA
 * or nested markup, while schemas show it as a plain xs:string. The implicit conversions let
 * members of this type be assigned to and from string, and null stays null.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Elderen.Serialization
{
    [XmlSchemaProvider("GenerateSchema")]
    public sealed class CDataWrapper : IXmlSerializable
    {
        public static implicit operator string(CDataWrapper value)
        {
            return value == null ? null : value.Value;
        }
        public static implicit operator CDataWrapper(string value)
        {
            return value == null ? null : new CDataWrapper { Value = value };
        }
        public static implicit operator CDataWrapper(XmlCDataSection value)
        {
            return value == null ? null : new CDataWrapper { Value = value.Value };
        }

        public XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// The XmlSchemaProvider attribute names this method; it reports the built-in string type
        /// and leaves the schema set untouched.
        /// </summary>
        public static XmlQualifiedName GenerateSchema(XmlSchemaSet xs)
        {
            return XmlSchemaType.GetBuiltInSimpleType(
                XmlTypeCode.String).QualifiedName;
        }

        public void WriteXml(XmlWriter writer)
        {
            // A null or empty value writes no content, so the element is emitted empty. A value
            // containing ]]> cannot sit in one CDATA section, so it is written as escaped text
            // instead.
            if (!string.IsNullOrEmpty(Value))
            {
                if (Value.Contains("]]>"))
                    writer.WriteString(Value);
                else
                    writer.WriteCData(Value);
            }
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                this.Value = "";
            }
            else
            {
                // Steps past the start tag, and the first child's node type decides how the value
                // is read; a child element is kept whole, tags included.
                reader.Read();
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        this.Value = reader.ReadOuterXml();
                        break;
                    case XmlNodeType.CDATA:
                    case XmlNodeType.Text:
                        this.Value = reader.ReadContentAsString();
                        break;
                    case XmlNodeType.EndElement:
                        this.Value = "";
                        break;
                    default:
                        throw new System.InvalidOperationException("Expected text/cdata");
                }
            }
        }

        public string Value { get; set; }
        public override string ToString() { return Value; }
    }
}
