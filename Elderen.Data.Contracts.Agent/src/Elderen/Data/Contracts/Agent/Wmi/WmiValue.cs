using System.Runtime.Serialization;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.Agent.Wmi
{
    /// <summary>
    /// One named WMI property value. The value travels in an ObjectWrapper, which carries its type.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Wmi/")]
    public class WmiValue
    {
        public WmiValue(string name, object value)
        {
            Name = name;
            Value = new ObjectWrapper { Value = value };
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ObjectWrapper Value { get; set; }
    }
}
