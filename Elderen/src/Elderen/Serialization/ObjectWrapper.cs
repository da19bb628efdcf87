/*
 * Lets an arbitrary object sit in a data contract graph as an IXmlSerializable. On write it emits
 * a type attribute holding the value's resolved data-contract name, then the value serialized as
 * element content. On read it maps that attribute back to a CLR type and deserializes with a
 * serializer for it. Names beginning with ArrayOf come back as arrays of the named element type,
 * and names that cannot be resolved come back as raw XML nodes. The schema provider advertises
 * plain xs:string, so the wrapped type never appears in generated schemas.
 */
using Elderen.Diagnostics;
using Elderen.Extensions;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Elderen.Serialization
{
	/// <summary>
	/// An opaque object serializes the object with the object type inside the container.
	/// </summary>
	[Serializable]
	[XmlSchemaProvider("GenerateSchema")]
	public sealed class ObjectWrapper : IXmlSerializable
	{
        public XmlSchema GetSchema()
        {
            // The schema comes from GenerateSchema through the XmlSchemaProvider attribute, so
            // this returns null.
            return null;
        }

        public static XmlQualifiedName GenerateSchema(XmlSchemaSet xs)
        {            
            return XmlSchemaType.GetBuiltInSimpleType(XmlTypeCode.String).QualifiedName;
        }

        public void WriteXml(XmlWriter writer)
        {
			// A null Value writes neither attribute nor content, and reading that back finds no
			// type attribute and leaves Value untouched.
			if (this.Value != null)
			{
                using(DataContractSerializerContext context = DataContractSerializerContext.GetContext())
                {
                    XmlQualifiedName qualName;
                    // A value whose type cannot be named is written as an empty element with no
                    // type attribute.
                    if (!DataContractSerializerFactory.TryResolveTypeName(this.Value.GetType(), out qualName))
                    {
                        return;
                    }
                    // If the writer already binds a prefix to the namespace, the name is rebuilt
                    // with that prefix in the namespace slot, so qualName.ToString() gives
                    // prefix:Name. Otherwise it gives the full namespace, a colon and the name.
                    string strValue = writer.LookupPrefix(qualName.Namespace);
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        qualName = new XmlQualifiedName(qualName.Name, strValue);
                    }

                    if (Value is string)
                    {
                        var strWriteValue = (string)Value;
                        writer.WriteAttributeString(XmlDictionaryGlobals.XsiTypeLocalName.Value, XmlDictionaryGlobals.SerializationNamespace.Value, qualName.ToString());
                        // Strings starting with markup go into a CDATA section, so the text stays
                        // literal instead of being escaped.
                        if (strWriteValue.StartsWith("<"))
                        {
                            writer.WriteCData((string)Value);
                        }
                        else
                        {
                            writer.WriteString(strWriteValue);
                        }
                    }
                    else if (qualName.Name == XmlDictionaryGlobals.ArrayOfAnyLocalName.Value)
                    {
                        // Gathers the runtime types of the elements, plus each one's dynamic known
                        // types, so the serializer can write elements whose types differ from the
                        // declared element type. Example: for an object array holding an int and a
                        // Foo, int is skipped if IsPrimitive says so, and Foo goes in with its
                        // known types.
                        HashSet<Type> known = new HashSet<Type>();
                        System.Collections.IEnumerable values = this.Value as System.Collections.IEnumerable;
                        // A null element has no runtime type and is skipped.
                        foreach (var val in values)
                        {
                            if (val == null)
                            {
                                continue;
                            }
                            var valueType = val.GetType();
                            if (!SerializationFactory.IsPrimitive(valueType) && !known.Contains(valueType))
                            {
                                known.Add(valueType);
                                foreach (var knownType in SerializationFactory.GetKnownTypes(valueType,true))
                                {
                                    if (!known.Contains(knownType))
                                    {
                                        known.Add(knownType);
                                    }
                                }
                            }
                        }
                        // Known types are passed only when at least one was found.
                        DataContractSerializer serializer = known.Count > 0 ? new DataContractSerializer(this.Value.GetType(), known) : new DataContractSerializer(this.Value.GetType());
                        writer.WriteAttributeString(XmlDictionaryGlobals.XsiTypeLocalName.Value, XmlDictionaryGlobals.SerializationNamespace.Value, qualName.ToString());
                        serializer.WriteObjectContent(writer, Value);
                    }
                    else
                    {
                        // Every other type uses a serializer from the context's factory.
                        var serializer = context.Factory.CreateSerializer(this.Value.GetType());

                        writer.WriteAttributeString(XmlDictionaryGlobals.XsiTypeLocalName.Value, XmlDictionaryGlobals.SerializationNamespace.Value, qualName.ToString());
                        serializer.WriteObjectContent(writer, Value);
                    }
                }
			}
      }

		public void ReadXml(XmlReader xmlReader)
		{
			// Without a type attribute the reader yields a name from, nothing is read and Value
			// keeps its current value.
			if (xmlReader.TryExtractAttributeQualifiedName(out XmlQualifiedName qualName))
			{
                bool blnIsArray = false;

                if (qualName.Name.StartsWith("ArrayOf"))
                {
                    blnIsArray = true;
                    // Strips the seven-character ArrayOf prefix to get the element name; for
                    // example, ArrayOfint becomes int. The array namespace is then mapped to the
                    // serialization namespace so the built-in lookup can match the element name.
                    var typeName = qualName.Name.Substring(7);
                    if (qualName.Namespace == XmlDictionaryGlobals.SerializationArrayNamespace.Value)
                    {
                        qualName = new XmlQualifiedName(typeName, XmlDictionaryGlobals.SerializationNamespace.Value);
                    }
                    else if (qualName.Namespace == XmlDictionaryGlobals.SerializationNamespace.Value)
                    {
                        qualName = new XmlQualifiedName(typeName, XmlDictionaryGlobals.SerializationNamespace.Value);
                    }
                    else
                    {
                        qualName = new XmlQualifiedName(typeName, qualName.Namespace);
                    }
                }
                Type t;
                // Built-in data contract names are tried first, then the factory's data contract
                // type lookup.
                if (!SerializationFactory.TryGetBuiltInDataContractType(qualName, out t))
                {
                    // misses are common with custom types - use the serializer's caching to speed up.
                    t = SerializationFactory.GetDataContractType(qualName, true);
                    if (t == null)
                    {
                        Logger.Warning("ObjectWrapper: returning type {0} as XElement", qualName.ToString());
                        // An unknown type is kept as the raw XML node read from the current
                        // position instead of failing the read.
                        this.Value = XNode.ReadFrom(xmlReader);
                        return;
                    }
                }
                using (DataContractSerializerContext context = DataContractSerializerContext.GetContext())
                {
                    try
                    {
                        if (blnIsArray)
                        {
                            // Reading as element[] matches the ArrayOf form. Passing false to
                            // ReadObject skips checking the element name, which belongs to the
                            // enclosing member.
                            System.Type serializerType = t.MakeArrayType();
                            var serializer = context.Factory.CreateSerializer(serializerType);
                            this.Value = serializer.ReadObject(xmlReader, false);
                        }
                        else
                        {
                            var serializer = context.Factory.CreateSerializer(t);
                            this.Value = serializer.ReadObject(xmlReader, false);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any failure is rethrown with the resolved name, keeping the original as
                        // the inner exception.
                        throw new SerializationException(string.Format("Unable to parse object: {0}", qualName.ToString()), ex);
                    }
                }
            }
		}

        public object Value { get; set; }

		public override string ToString()
		{
            return Value == null ? string.Empty : Value.ToString();
		}
    }
}
