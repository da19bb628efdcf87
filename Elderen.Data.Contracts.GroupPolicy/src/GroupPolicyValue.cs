using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy
{
    /// <summary>
    /// A registry value a policy writes (the ADMX "value" element): exactly one of a
    /// ValueDecimal (DWORD), a ValueLongDecimal (QWORD), a string (REG_SZ) or a ValueDelete.
    /// </summary>
    [Serializable]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/")]
    [KnownType(typeof(ValueDecimal))]
    [KnownType(typeof(ValueLongDecimal))]
    [KnownType(typeof(ValueDelete))]
    public class GroupPolicyValue : BaseGroupPolicyContract
    {
        private object valueField;

        [XmlElementAttribute("decimal", typeof(ValueDecimal))]
        [XmlElementAttribute("longDecimal", typeof(ValueLongDecimal))]
        [XmlElementAttribute("string", typeof(string))]
        [XmlElementAttribute("delete", typeof(ValueDelete))]
        [DataMemberAttribute]
        public object Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
            }
        }
    }
}
