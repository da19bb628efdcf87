using System;
using System.Runtime.Serialization;

namespace Elderen.Serialization
{
    /// <summary>
    /// A DataContractSerializer for the type that also knows the type's known and dynamic known
    /// types (see KnownTypeBuilder).
    /// </summary>
    public class DataContractSerializerProxy : XmlObjectSerializerProxy
    {
        public DataContractSerializerProxy(Type type)
            : base(new DataContractSerializer(type, SerializationFactory.GetKnownTypes(type, true)))
        {
        }

        public DataContractSerializerProxy(Type type, string rootName, string rootNamespace)
            : base(new DataContractSerializer(type, rootName, rootNamespace, SerializationFactory.GetKnownTypes(type, true)))
        {
        }
    }
}
