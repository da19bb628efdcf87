using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy
{
    /// <summary>
    /// Holds one unsigned 32-bit number (a DWORD), written as the "value" XML attribute.
    /// </summary>
    [Serializable]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/")]
    public class ValueDecimal : BaseGroupPolicyContract
    {
        private uint valueField;

        /// <summary>
        /// Equal when the numbers match, as for <see cref="ValueLongDecimal"/>: the agent compares a
        /// setting with the policy's enabled and disabled values this way.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ValueDecimal;
            return !ReferenceEquals(other, null) && valueField == other.valueField;
        }

        public override int GetHashCode()
        {
            return valueField.GetHashCode();
        }

        [XmlAttributeAttribute(AttributeName = "value")]
        [DataMemberAttribute]
        public uint Value
        {
            get
            {
                return valueField;
            }
            set
            {
                valueField = value;
                RaisePropertyChanged("Value");
            }
        }
    }
}
