using System;
using System.Runtime.Serialization;

namespace Elderen.Serialization
{
    /// <summary>
    /// Names an IXmlSerializable class the way DataContractAttribute names a contract, so that
    /// SerializationFactory registers it as one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public class XmlSerializableAttribute : Attribute
    {
        public string Name { get; set; }
        public string Namespace { get; set; }

        public DataContractAttribute ToDataContractAttribute()
        {
            DataContractAttribute dca = new DataContractAttribute();
            if (Name != null)
                dca.Name = Name;
            if (Namespace != null)
                dca.Namespace = Namespace;
            return dca;
        }
    }
}
