/*
 * Writes objects as data-contract XML and reads them back, picking the type to read from the name
 * and namespace of the root element. Each serializer comes from the factory of a
 * DataContractSerializerContext got from GetContext for that call and disposed after it. The typed
 * and untyped readers, and the XElement and XmlElement overloads that wrap a reader around the
 * element, all end in the private DataContractDeserialize, which chooses between the type the root
 * names and the type the caller declared.
 */
namespace Elderen.Extensions
{
    using System;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using Elderen.Serialization;

    /// <summary>
    /// Serializes data contracts, and reads them back by the type their root element names (see
    /// SerializationFactory.GetDataContractType).
    /// </summary>
    public static class DataContractSerializationExtensions
    {
        public static string DataContractSerialize(this object value)
        {
            StringBuilder sb = new StringBuilder();
            // No XML declaration is written, so the text is the bare root element; the writer is
            // disposed before ToString so its buffered output reaches the builder.
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.DataContractSerialize(value);
            }
            return sb.ToString();
        }

        public static void DataContractSerialize(this XmlWriter writer, object value)
        {
            using (DataContractSerializerContext context = DataContractSerializerContext.GetContext())
            {
                // The runtime type of value picks the serializer, so value cannot be null.
                context.Factory.CreateSerializer(value.GetType()).WriteObject(writer, value);
            }
        }

        /// <summary>
        /// A root that names no known data contract throws UnknownDataContractException.
        /// </summary>
        public static object DataContractDeserialize(this XmlReader reader, bool verify = false)
        {
            return DataContractDeserialize(reader, null, verify);
        }

        /// <summary>
        /// Without verify, a root that names no known contract of type T is read as T itself;
        /// with verify it throws UnknownDataContractException.
        /// </summary>
        public static T DataContractDeserialize<T>(this XmlReader reader, bool verify = false) where T : class
        {
            return DataContractDeserialize(reader, typeof(T), verify) as T;
        }

        public static object DataContractDeserialize(this XElement element, bool verify = false)
        {
            using (XmlReader reader = element.CreateReader())
                return reader.DataContractDeserialize(verify);
        }

        public static T DataContractDeserialize<T>(this XElement element, bool verify = false) where T : class
        {
            using (XmlReader reader = element.CreateReader())
                return reader.DataContractDeserialize<T>(verify);
        }

        public static T DataContractDeserialize<T>(this XmlElement element, bool verify = false) where T : class
        {
            using (XmlReader reader = new XmlNodeReader(element))
                return reader.DataContractDeserialize<T>(verify);
        }

        private static object DataContractDeserialize(XmlReader reader, Type declaredType, bool verify)
        {
            // Skips a declaration, comments and whitespace so LocalName and NamespaceURI are those
            // of the root element.
            reader.MoveToContent();
            Type type = SerializationFactory.GetDataContractType(new XmlQualifiedName(reader.LocalName, reader.NamespaceURI), true);
            // Example: with declared type Animal, a root naming Dog, a subclass, reads a Dog; a
            // root naming an unrelated or unknown contract throws under verify or with no declared
            // type, and otherwise is read as Animal.
            if (type == null || (declaredType != null && !declaredType.IsAssignableFrom(type)))
            {
                if (verify || declaredType == null)
                    throw new UnknownDataContractException(XName.Get(reader.LocalName, reader.NamespaceURI));
                type = declaredType;
            }

            using (DataContractSerializerContext context = DataContractSerializerContext.GetContext())
            {
                return context.Factory.CreateSerializer(type).ReadObject(reader);
            }
        }
    }
}
