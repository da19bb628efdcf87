/*
 * Maps the policyDefinitions root of an ADMX file to a list of policy definitions for both
 * XmlSerializer and the data contract serializer. Each replacement of that list is reported
 * through RaisePropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy
{
    /// <summary>
    /// The policies of one ADMX file (its "policyDefinitions" root).
    /// </summary>
    [Serializable]
    [XmlRootAttribute("policyDefinitions", Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/")]
    public class PolicyDefinitions : BaseGroupPolicyContract
    {
        private List<PolicyDefinition> policiesField;

        /// <summary>
        /// The policies element is the wrapper, and each policy child becomes one PolicyDefinition.
        /// </summary>
        [XmlArrayAttribute(ElementName = "policies")]
        [XmlArrayItemAttribute("policy")]
        [DataMemberAttribute]
        public List<PolicyDefinition> Policies
        {
            get
            {
                return this.policiesField;
            }
            set
            {
                this.policiesField = value;
                // This fires only when the whole list is replaced; adding to or removing from the
                // list raises nothing.
                this.RaisePropertyChanged("Policies");
            }
        }
    }
}
