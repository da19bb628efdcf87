/*
 * Keeps well-known XML namespaces and names as entries of one shared XmlDictionary, plus a two-way
 * map between built-in CLR types and their schema type names. The static constructor fills both
 * maps once, and nothing changes them afterwards. TryGetIntrinsicType maps a qualified name to a
 * type, and TryGetIntrinsicQualifiedName maps a type back to its name.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Elderen.Serialization
{
    /// <summary>
    /// The namespaces and names the data contract serializer and DataSet XML use, and the map
    /// between the intrinsic (built-in) types and their schema names.
    /// </summary>
    public static class XmlDictionaryGlobals
    {
        /// <summary>
        /// Static field initializers run in text order, so this dictionary must stay above the
        /// fields that add to it. Moved below them, those initializers would hit a null reference.
        /// </summary>
        private static readonly XmlDictionary s_dictionary = new XmlDictionary();

        public static readonly XmlDictionaryString SchemaNamespace = s_dictionary.Add("http://www.w3.org/2001/XMLSchema");
        public static readonly XmlDictionaryString SchemaInstanceNamespace = s_dictionary.Add("http://www.w3.org/2001/XMLSchema-instance");
        public static readonly XmlDictionaryString SerializationNamespace = s_dictionary.Add("http://schemas.microsoft.com/2003/10/Serialization/");
        public static readonly XmlDictionaryString SerializationArrayNamespace = s_dictionary.Add("http://schemas.microsoft.com/2003/10/Serialization/Arrays");
        public static readonly XmlDictionaryString DataContractNamespace = s_dictionary.Add("http://schemas.datacontract.org/2004/07/");
        public static readonly XmlDictionaryString MicrosoftDataNamespace = s_dictionary.Add("urn:schemas-microsoft-com:xml-msdata");
        public static readonly XmlDictionaryString SqlServerNamespace = s_dictionary.Add("http://schemas.microsoft.com/sqlserver/2004/sqltypes");
        public static readonly XmlDictionaryString XsiTypeLocalName = s_dictionary.Add("type");
        public static readonly XmlDictionaryString ArrayOfAnyLocalName = s_dictionary.Add("ArrayOfanyType");

        /// <summary>
        /// The reverse map is keyed by local name only, because TryGetIntrinsicType checks the
        /// namespace separately. So no two intrinsics may share a local name, even in different
        /// namespaces.
        /// </summary>
        private static readonly Dictionary<Type, XmlQualifiedName> s_typeToName = new Dictionary<Type, XmlQualifiedName>();
        private static readonly Dictionary<string, Type> s_nameToType = new Dictionary<string, Type>(StringComparer.Ordinal);

        /// <summary>
        /// AddIntrinsic uses Dictionary.Add, so a duplicate type or local name throws here. The
        /// class then fails with a TypeInitializationException on every use.
        /// </summary>
        static XmlDictionaryGlobals()
        {
            AddIntrinsic(typeof(object), "anyType", SchemaNamespace);
            AddIntrinsic(typeof(bool), "boolean", SchemaNamespace);
            AddIntrinsic(typeof(sbyte), "byte", SchemaNamespace);
            AddIntrinsic(typeof(byte), "unsignedByte", SchemaNamespace);
            AddIntrinsic(typeof(short), "short", SchemaNamespace);
            AddIntrinsic(typeof(ushort), "unsignedShort", SchemaNamespace);
            AddIntrinsic(typeof(int), "int", SchemaNamespace);
            AddIntrinsic(typeof(uint), "unsignedInt", SchemaNamespace);
            AddIntrinsic(typeof(long), "long", SchemaNamespace);
            AddIntrinsic(typeof(ulong), "unsignedLong", SchemaNamespace);
            AddIntrinsic(typeof(float), "float", SchemaNamespace);
            AddIntrinsic(typeof(double), "double", SchemaNamespace);
            AddIntrinsic(typeof(decimal), "decimal", SchemaNamespace);
            AddIntrinsic(typeof(DateTime), "dateTime", SchemaNamespace);
            AddIntrinsic(typeof(string), "string", SchemaNamespace);
            AddIntrinsic(typeof(byte[]), "base64Binary", SchemaNamespace);
            AddIntrinsic(typeof(Uri), "anyURI", SchemaNamespace);
            AddIntrinsic(typeof(XmlQualifiedName), "QName", SchemaNamespace);
            // These three are named in the serialization namespace, as the data contract
            // serializer writes them. A lookup in either accepted namespace still finds them,
            // since only the local name is the key.
            AddIntrinsic(typeof(char), "char", SerializationNamespace);
            AddIntrinsic(typeof(TimeSpan), "duration", SerializationNamespace);
            AddIntrinsic(typeof(Guid), "guid", SerializationNamespace);
        }

        private static void AddIntrinsic(Type type, string name, XmlDictionaryString ns)
        {
            // Only the namespace string is stored, so returned names compare by ordinary
            // XmlQualifiedName equality.
            s_typeToName.Add(type, new XmlQualifiedName(name, ns.Value));
            s_nameToType.Add(name, type);
        }

        /// <summary>
        /// A name in either the schema or the serialization namespace is accepted, since array
        /// item names (ArrayOfint) are mapped into the serialization namespace.
        /// </summary>
        public static bool TryGetIntrinsicType(XmlQualifiedName name, out Type type)
        {
            type = null;
            // For example, int in the XMLSchema namespace gives typeof(int), and int in the
            // serialization namespace gives it too. Int in any other namespace, or a null name,
            // returns false without a lookup.
            if (name == null || (name.Namespace != SchemaNamespace.Value && name.Namespace != SerializationNamespace.Value))
                return false;
            // The lookup is ordinal, so "Int" is not found.
            return s_nameToType.TryGetValue(name.Name, out type);
        }

        public static bool TryGetIntrinsicQualifiedName(Type type, out XmlQualifiedName name)
        {
            name = null;
            // A null type returns false with name null. So does any unregistered type, such as
            // int? or int[]; byte[] is the only array in the map.
            return type != null && s_typeToName.TryGetValue(type, out name);
        }
    }
}
