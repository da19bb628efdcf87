/*
 * Holds the registry writes of one list as repeated item elements plus an optional defaultKey
 * attribute. A change notification is raised whenever either property is replaced.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy
{
    /// <summary>
    /// A set of registry values a policy writes together (the ADMX "enabledList", "falseList"...).
    /// </summary>
    [Serializable]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/")]
    public class ValueList : BaseGroupPolicyContract
    {
        private ValueItem[] itemField;
        private string defaultKeyField;

        /// <summary>
        /// There is no array wrapper, so each ValueItem appears as an item element directly under
        /// the list element. Changing elements inside the array raises no notification.
        /// </summary>
        [XmlElementAttribute("item")]
        [DataMemberAttribute]
        public ValueItem[] Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
                this.RaisePropertyChanged("Item");
            }
        }

        /// <summary>
        /// defaultKey is an attribute of the list element itself, and a null value omits it.
        /// </summary>
        [XmlAttributeAttribute(AttributeName = "defaultKey")]
        [DataMemberAttribute]
        public string DefaultKey
        {
            get
            {
                return this.defaultKeyField;
            }
            set
            {
                this.defaultKeyField = value;
                this.RaisePropertyChanged("DefaultKey");
            }
        }
    }
}
