/*
 * Reads qualified type names and Guids from an XmlReader. Each name parser splits "prefix:local"
 * at the last colon. The resolved variants ask the reader to map the prefix to a namespace URI,
 * while the TryGetQualifiedName variants keep the prefix itself as the namespace. The
 * TryExtractAttributeQualifiedName overloads read an attribute of the current node and pass its
 * text through the resolving parser. Their parameterless forms probe two fixed attribute locations
 * from XmlDictionaryGlobals in turn.
 */
namespace Elderen.Extensions
{
    using System;
    using System.Xml;
    using System.Xml.Linq;
    using Elderen.Serialization;

    public static class XmlReaderExtensions
    {
        [Obsolete("Use tryextract instead")]
        public static XmlQualifiedName ExtractActualQualifiedName(this XmlReader reader)
        {
            XmlQualifiedName ignored;
            TryExtractAttributeQualifiedName(reader, out ignored);
            return ignored;
        }   
     
        /// <summary>
        /// ReadElementContentAsString checks the element name and namespace and moves the reader
        /// past the element; errors from that read happen outside the try and still propagate. Text
        /// the Guid constructor rejects, including an empty element, yields Guid.Empty instead of
        /// an error.
        /// </summary>
        public static Guid ReadElementContentAsGuid(this XmlReader reader, string localName, string namespaceURI)
        {
            string idString = reader.ReadElementContentAsString(localName, namespaceURI);
            Guid retVal = Guid.Empty; // default
            try
            {
                retVal = new Guid(idString);
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// This helper handle qualified names like 
        /// xs:string
        /// s:dotNetConcreteType
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="qualifiedName"></param>
        /// <param name="typeName"></param>
        /// <param name="namespaceName"></param>
        /// <returns></returns>
        public static bool TryGetResolvedQualifiedName(this XmlReader reader, string qualifiedName, out string typeName, out string namespaceName)
        {
            // With xs bound to the XML Schema namespace, "xs:string" gives typeName "string" and
            // that URI, while an unbound prefix p turns "p:T" into namespaceName "p". "a:b:c"
            // splits at the last colon into prefix "a:b" and type "c". Input that is null, empty
            // or has no colon returns false with both outputs null.
            if (!string.IsNullOrEmpty(qualifiedName))
            {
                string prefix;
                int i = qualifiedName.LastIndexOf(':'); // warning - no support for property typenames with colons.  Concrete destination types will be qualified, so should not encounter these here.
                if (i != -1) // qualified xs:string
                {
                    prefix = qualifiedName.Substring(0, i);
                    typeName = qualifiedName.Substring(i + 1);
                    namespaceName = reader.LookupNamespace(prefix);
                    // LookupNamespace uses the namespace scope at the reader's current position,
                    // so the result depends on where the reader stands.
                    if (string.IsNullOrEmpty(namespaceName))
                    {
                        namespaceName = prefix;
                    }

                    return true;
                }
            }

            typeName = null;
            namespaceName = null;

            return false;
        }

        /// <summary>
        /// Wraps the string overload, and qnEncountered is null on failure.
        /// </summary>
        public static bool TryGetResolvedQualifiedName(this XmlReader reader, string qualifiedName,
                                                       out XmlQualifiedName qnEncountered)
        {
            string localName, namespaceName;
            if (TryGetResolvedQualifiedName(reader, qualifiedName, out localName, out namespaceName))
            {
                qnEncountered = new XmlQualifiedName(localName, namespaceName);
                return true;
            }
            qnEncountered = null;
            return false;
        }


        /// <summary>
        /// XName.Get builds the name from the local name and the namespace text, which is the bare
        /// prefix when that prefix was unbound.
        /// </summary>
        public static bool TryGetResolvedQualifiedName(this XmlReader reader, string qualifiedName,
                                                       out XName qnEncountered)
        {
            string localName, namespaceName;
            if (TryGetResolvedQualifiedName(reader, qualifiedName, out localName, out namespaceName))
            {
                qnEncountered = XName.Get(localName, namespaceName);
                return true;
            }
            qnEncountered = null;
            return false;
        }

        /// <summary>
        /// This helper handle qualified names like 
        /// xs:string
        /// s:dotNetConcreteType
        /// </summary>
        /// <param name="qualifiedName"></param>
        /// <param name="typeName"></param>
        /// <param name="namespaceName"></param>
        /// <returns></returns>
        public static bool TryGetQualifiedName(string qualifiedName, out string typeName, out string namespaceName)
        {
            // Uses the same split as the resolved overload, but no reader is consulted, so
            // "xs:string" gives namespaceName "xs".
            if (!string.IsNullOrEmpty(qualifiedName))
            {
                int i = qualifiedName.LastIndexOf(':'); // warning - no support for property typenames with colons.  Concrete destination types will be qualified, so should not encounter these here.
                if (i != -1) // qualified xs:string
                {
                    namespaceName = qualifiedName.Substring(0, i);
                    typeName = qualifiedName.Substring(i + 1);
                    return true;
                }
            }

            typeName = null;
            namespaceName = null;

            return false;
        }

        public static bool TryGetQualifiedName(string qualifiedName,
                                               out XmlQualifiedName xqn)
        {
            xqn = null;
            string localName, namespaceName;
            if (TryGetQualifiedName(qualifiedName, out localName, out namespaceName))
            {
                xqn = new XmlQualifiedName(localName, namespaceName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// GetAttribute reads from the current node and yields null when the attribute is absent,
        /// and the IsNullOrEmpty test turns that into false.
        /// </summary>
        public static bool TryExtractAttributeQualifiedName(this XmlReader reader, string localName, string namespaceName, out XmlQualifiedName qnEncountered)
        {
            qnEncountered = null;
            string typeQName = reader.GetAttribute(localName, namespaceName);
            string encounteredLocalName, encounteredNamespaceName;
            if (!string.IsNullOrEmpty(typeQName) && TryGetResolvedQualifiedName(reader, typeQName, out encounteredLocalName, out encounteredNamespaceName))
            {
                qnEncountered = new XmlQualifiedName(encounteredLocalName, encounteredNamespaceName);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Tries the XsiTypeLocalName attribute in SchemaInstanceNamespace first and only then in
        /// SerializationNamespace, so the first wins when both exist. The second call overwrites
        /// qnEncountered, which is null when both fail.
        /// </summary>
        public static bool TryExtractAttributeQualifiedName(this XmlReader reader, out XmlQualifiedName qnEncountered)
        {
            if (TryExtractAttributeQualifiedName(reader, XmlDictionaryGlobals.XsiTypeLocalName.Value,
                                                 XmlDictionaryGlobals.SchemaInstanceNamespace.Value,
                                                 out qnEncountered))
                return true;
            if (TryExtractAttributeQualifiedName(reader, XmlDictionaryGlobals.XsiTypeLocalName.Value,
                                                 XmlDictionaryGlobals.SerializationNamespace.Value,
                                                 out qnEncountered))
                return true;
            return false;
        }

        /// <summary>
        /// The XName counterpart of the XmlQualifiedName overload above, with the same lookup and a
        /// null result on failure.
        /// </summary>
        public static bool TryExtractAttributeQualifiedName(this XmlReader reader,
                                                            string localName, string namespaceName,
                                                            out XName qnEncountered)
        {
            qnEncountered = null;
            string typeQName = reader.GetAttribute(localName, namespaceName);
            string encounteredLocalName, encounteredNamespaceName;
            if (!string.IsNullOrEmpty(typeQName) &&
                TryGetResolvedQualifiedName(reader, typeQName, out encounteredLocalName,
                                            out encounteredNamespaceName))
            {
                qnEncountered = XName.Get(encounteredLocalName, encounteredNamespaceName);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Runs the same two-step probe as the XmlQualifiedName form, returning an XName.
        /// </summary>
        public static bool TryExtractAttributeQualifiedName(this XmlReader reader,
                                                            out XName qnEncountered)
        {
            if (TryExtractAttributeQualifiedName(reader, XmlDictionaryGlobals.XsiTypeLocalName.Value,
                                                 XmlDictionaryGlobals.SchemaInstanceNamespace.Value,
                                                 out qnEncountered))
                return true;
            if (TryExtractAttributeQualifiedName(reader, XmlDictionaryGlobals.XsiTypeLocalName.Value,
                                                 XmlDictionaryGlobals.SerializationNamespace.Value,
                                                 out qnEncountered))
                return true;
            return false;
        }
    }
}
