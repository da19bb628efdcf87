/*
 * Caches XmlObjectSerializer instances per type and resolves the XML qualified names that data
 * contract types use. Each CreateSerializer overload does its check, add and read inside one lock,
 * so concurrent callers get the same instance for a type. The key is the type alone, so whichever
 * overload first builds a serializer for a type fixes its node name and namespace for all later
 * calls. The element-based overload first picks a concrete subtype with GetDataContractType.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Collections.Generic;

namespace Elderen.Serialization
{
    public class DataContractSerializerFactory
    {
        /// <summary>
        /// Shared by every overload and also used as the lock object.
        /// </summary>
        private Dictionary<Type, XmlObjectSerializer> m_dctSerializers = new Dictionary<Type, XmlObjectSerializer>();

        public XmlObjectSerializer CreateSerializer(Type type)
        {
            lock (m_dctSerializers)
            {
                if (!m_dctSerializers.ContainsKey(type))
                {
                    DataContractSerializerProxy dcSerializer = new DataContractSerializerProxy(type);
                    m_dctSerializers.Add(type, dcSerializer);
                }
                return m_dctSerializers[type];
            }
        }

        /// <summary>
        /// The node name comes from ResolveTypeName. The namespace passed to the proxy is always
        /// DefaultNamespace, even when the DataContract attribute names another one.
        /// </summary>
        public XmlObjectSerializer CreateSerializer(Type type, string DefaultNamespace)
        {
            lock (m_dctSerializers)
            {
                if (!m_dctSerializers.ContainsKey(type))
                {
                    XmlQualifiedName typeName = ResolveTypeName(type, DefaultNamespace);
                    DataContractSerializerProxy dcSerializer = new DataContractSerializerProxy(type, typeName.Name, DefaultNamespace);
                    m_dctSerializers.Add(type, dcSerializer);
                }
                return m_dctSerializers[type];
            }
        }

        public XmlObjectSerializer CreateSerializer(Type type, string NodeName, string DefaultNamespace)
        {
            lock (m_dctSerializers)
            {
                if (!m_dctSerializers.ContainsKey(type))
                {
                    DataContractSerializerProxy dcSerializer = new DataContractSerializerProxy(type, NodeName, DefaultNamespace);
                    m_dctSerializers.Add(type, dcSerializer);
                }
                return m_dctSerializers[type];
            }
        }

        /// <summary>
        /// Falls back to the baseType overload when no DataContract subtype matches the element.
        /// Otherwise it caches a plain DataContractSerializer for the resolved subtype, given the
        /// known types of baseType.
        /// </summary>
        public XmlObjectSerializer CreateSerializer(Type baseType, XmlElement element, string DefaultNamespace)
        {
            XmlQualifiedName typeName;
            Type typeResolved;
            if (!GetDataContractType(baseType, element, DefaultNamespace, out typeResolved, out typeName))
            {
                return CreateSerializer(baseType, DefaultNamespace);
            }

            lock (m_dctSerializers)
            {

                if (!m_dctSerializers.ContainsKey(typeResolved))
                {
                    List<Type> lstKnowedTypes = SerializationFactory.GetKnownTypes(baseType, true);
                    DataContractSerializer dcSerializer = new DataContractSerializer(typeResolved, typeName.Name ?? typeResolved.Name, DefaultNamespace, lstKnowedTypes);
                    m_dctSerializers.Add(typeResolved, dcSerializer);
                }
                return m_dctSerializers[typeResolved];
            }
        }




        /// <summary>
        /// Attribute values are used only when they are non-empty. For example, a type Order marked
        /// DataContract with Name Ord and no Namespace, resolved with default namespace D, gives
        /// (Ord, D); without the attribute it gives (Order, D). This method never returns null.
        /// </summary>
        internal static XmlQualifiedName ResolveTypeName(Type type, string DefaultNamespace)
        {
            string sTypeName = null;
            string sTypeNamespace = null;

            DataContractAttribute dca;
            if (SerializationFactory.TryGetDCAttribute(type, out dca))
            {
                if (!string.IsNullOrEmpty(dca.Name))
                    sTypeName = dca.Name;
                if (!string.IsNullOrEmpty(dca.Namespace))
                    sTypeNamespace = dca.Namespace;
            }
            if (string.IsNullOrEmpty(sTypeName))
                sTypeName = type.Name;

            if (string.IsNullOrEmpty(sTypeNamespace))
                return new XmlQualifiedName(sTypeName, DefaultNamespace);
            else
                return new XmlQualifiedName(sTypeName, sTypeNamespace);
        }

        /// <summary>
        /// Tries an intrinsic name first. For collections it builds ArrayOf plus the element's
        /// name, so a collection of Customer resolving to (Customer, N) gives (ArrayOfCustomer, N).
        /// Otherwise it falls back to ResolveTypeName with a fixed namespace.
        /// </summary>
        public static bool TryResolveTypeName(Type type, out XmlQualifiedName typeName)
        {
            if (XmlDictionaryGlobals.TryGetIntrinsicQualifiedName(type, out typeName))
                return true;

            if (SerializationFactory.IsCollectionType(type))
            {
                Type elementType = SerializationFactory.GetCollectionElementType(type);
                if (elementType != null)
                    XmlDictionaryGlobals.TryGetIntrinsicQualifiedName(elementType, out typeName);

                if (typeName == null && elementType != null)
                    typeName = ResolveTypeName(elementType, "http://schemas.vendor.example/dc/");

                if (typeName != null)
                {
                    typeName = new XmlQualifiedName("ArrayOf" + typeName.Name, typeName.Namespace);
                    return true;
                }
            }

            // ResolveTypeName always returns a value, so this path reports true.
            typeName = ResolveTypeName(type, "http://schemas.vendor.example/dc/");
            return typeName != null;
        }

        /// <summary>
        /// Scans types assignable to BaseType in the order GetTypesAssignableTo yields them, and
        /// returns the first DataContract type whose resolved local name matches the element's.
        /// </summary>
        public static bool GetDataContractType(Type BaseType, XmlElement ele, string DefaultNamespace, out Type typeResolved, out XmlQualifiedName QualifiedName)
        {
            typeResolved = null;
            QualifiedName = null;

            foreach (Type tp in SerializationFactory.GetTypesAssignableTo(BaseType))
            {
                DataContractAttribute dca;
                if (SerializationFactory.TryGetDCAttribute(tp, out dca))
                {
                    XmlQualifiedName qa = ResolveTypeName(tp, DefaultNamespace);

                    if (ele.LocalName == qa.Name)
                    {
                        // An element with no namespace matches on local name alone, so candidates
                        // that share a name across namespaces resolve to whichever comes first.
                        if (ele.NamespaceURI == string.Empty || ele.NamespaceURI == qa.Namespace)
                        {
                            typeResolved = tp;
                            QualifiedName = qa;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

    }




}
