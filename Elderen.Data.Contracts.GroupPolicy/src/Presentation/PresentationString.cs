/*
 * Carries a presentation string in Value and writes its XML by hand. WriteXml emits the text as
 * CDATA, ReadXml accepts text, CDATA or a nested element, and GenerateSchema reports the type as a
 * plain string. Implicit conversions turn strings and CDATA sections into this type and back,
 * mapping null to null.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Presentation
{
	using System;
	using System.Xml.Serialization;
	using System.Xml;
	using System.Xml.Schema;
	using System.Runtime.Serialization;

	[XmlSchemaProvider("GenerateSchema")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
	public class PresentationString : PresentationElement
	{
		public System.Xml.Schema.XmlSchema GetSchema()
		{
		    return null;
		}
		
		/// <summary>
		/// XmlSchemaProvider names this method; it returns the built-in string type's name and adds
		/// nothing to the schema set.
		/// </summary>
		public static System.Xml.XmlQualifiedName GenerateSchema(System.Xml.Schema.XmlSchemaSet xs)
		{
		    return XmlSchemaType.GetBuiltInSimpleType(XmlTypeCode.String).QualifiedName;
		}
		
		public static implicit operator string(PresentationString value)
		{
		    return (value == null ? null : value.Value);
		}
		
		public static implicit operator PresentationString(string value)
		{
		    PresentationString result = null;
		    if ((value != null))
		    {
		        result = new PresentationString();
		        result.Value = value;
		    }
		    return result;
		}
		
		public static implicit operator PresentationString(System.Xml.XmlCDataSection value)
		{
		    PresentationString result = null;
		    if ((value != null))
		    {
		        result = new PresentationString();
		        result.Value = value.Value;
		    }
		    return result;
		}
		
		/// <summary>
		/// A null or empty Value writes nothing, which ReadXml reads back as "", so null doesn't
		/// survive a round trip. A CDATA section ends at its first "]]&gt;", so text containing
		/// that sequence goes through WriteString, which escapes it.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
		    if (!string.IsNullOrEmpty(Value))
		    {
		        if (Value.Contains("]]>"))
		        {
		            writer.WriteString(Value);
		        }
		        else
		        {
		            writer.WriteCData(Value);
		        }
		    }
		}
		
		/// <summary>
		/// Reads the whole element, start tag to end tag; only its first child node becomes Value. On the nested-element path ReadOuterXml takes
		/// just that one element.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
		    // An empty tag has no end tag, so Read alone moves past it and ReadEndElement must not
		    // run.
		    if (reader.IsEmptyElement)
		    {
		        Value = "";
		        reader.Read();
		        return;
		    }
		    reader.Read();
		    switch (reader.NodeType)
		    {
		        case XmlNodeType.CDATA:
		        case XmlNodeType.Text: //text
		            Value = reader.ReadContentAsString();
		            break;
		        case XmlNodeType.Element: //nested xml
		            Value = reader.ReadOuterXml();
		            break;
		        case XmlNodeType.EndElement:
		            Value = "";
		            break;
		        default:
		            throw new InvalidOperationException("Expected text/cdata");
		    }
		    // ReadEndElement needs the reader to sit on the closing tag, so any node left after
		    // the one consumed above makes it throw.
		    reader.ReadEndElement();
		}
		
		public override string ToString()
		{
			return Value;
		}
	}
}
