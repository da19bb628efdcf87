/*
 * Describes one registry write of a value list as an XML item element. Key and valueName are
 * attributes and the value is a child element. Each setter stores its field, then raises the
 * change notification under the property's name.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy
{
    /// <summary>
    /// One entry of a ValueList: the value written to ValueName under Key.
    /// </summary>
    [Serializable]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/")]
    public class ValueItem : BaseGroupPolicyContract
    {
        private GroupPolicyValue valueField;
        private string keyField;
        private string valueNameField;

        /// <summary>
        /// This is written as a child element named value, and its inner XML shape comes from
        /// GroupPolicyValue.
        /// </summary>
        [XmlElementAttribute(ElementName = "value")]
        [DataMemberAttribute]
        public GroupPolicyValue Value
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

        /// <summary>
        /// Key and ValueName are written as attributes, and XmlSerializer leaves out an attribute
        /// whose string is null.
        /// </summary>
        [XmlAttributeAttribute(AttributeName = "key")]
        [DataMemberAttribute]
        public string Key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
                // The notification names match the property names, so listeners can tell which
                // property changed.
                this.RaisePropertyChanged("Key");
            }
        }

        [XmlAttributeAttribute(AttributeName = "valueName")]
        [DataMemberAttribute]
        public string ValueName
        {
            get
            {
                return this.valueNameField;
            }
            set
            {
                this.valueNameField = value;
                this.RaisePropertyChanged("ValueName");
            }
        }
    }
}
