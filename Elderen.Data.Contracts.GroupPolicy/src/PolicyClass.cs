/*
 * Defines the three scopes a policy can be declared for, each written under the same name in the
 * Group Policy definitions XML namespace and marked as a member of the data contract.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/")]
    public enum PolicyClass {
        [System.Xml.Serialization.XmlEnumAttribute("User")]
        [EnumMember]
        User,
        
        [System.Xml.Serialization.XmlEnumAttribute("Machine")]
        [EnumMember]
        Machine,
        
        [System.Xml.Serialization.XmlEnumAttribute("Both")]
        [EnumMember]
        Both,
    }
}
