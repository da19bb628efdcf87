using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Elderen.Data.Contracts.GroupPolicy.Elements;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy
{
    /// <summary>
    /// One policy of an ADMX file: the registry value it sets when enabled or disabled and the
    /// elements whose values the user supplies.
    /// </summary>
    [Serializable]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/")]
    public class PolicyDefinition : BaseGroupPolicyContract
    {
        /// <summary>
        /// Each setter raises PropertyChanged with its property's name, even for an unchanged
        /// value. Keep the string in step if a property is renamed.
        /// </summary>
        private string nameField;
        private PolicyClass classField;
        private string keyField;
        private string valueNameField;
        private GroupPolicyValue enabledValueField;
        private GroupPolicyValue disabledValueField;
        private ValueList enabledListField;
        private ValueList disabledListField;
        /// <summary>
        /// No initializer, so Elements stays null when the XML has no elements element.
        /// </summary>
        private List<Element> elementsField;

        /// <summary>
        /// XmlSerializer writes Name, Class, Key and ValueName as attributes. The data contract
        /// serializer writes every member as an element.
        /// </summary>
        [XmlAttributeAttribute(AttributeName = "name")]
        [DataMemberAttribute]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }

        [XmlAttributeAttribute(AttributeName = "class")]
        [DataMemberAttribute]
        public PolicyClass Class
        {
            get
            {
                return this.classField;
            }
            set
            {
                this.classField = value;
                this.RaisePropertyChanged("Class");
            }
        }

        /// <summary>
        /// The registry key, under HKLM for a machine policy.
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

        /// <summary>
        /// A null value is left out of the XML entirely, the same for the other element-valued
        /// members.
        /// </summary>
        [XmlElementAttribute(ElementName = "enabledValue")]
        [DataMemberAttribute]
        public GroupPolicyValue EnabledValue
        {
            get
            {
                return this.enabledValueField;
            }
            set
            {
                this.enabledValueField = value;
                this.RaisePropertyChanged("EnabledValue");
            }
        }

        [XmlElementAttribute(ElementName = "disabledValue")]
        [DataMemberAttribute]
        public GroupPolicyValue DisabledValue
        {
            get
            {
                return this.disabledValueField;
            }
            set
            {
                this.disabledValueField = value;
                this.RaisePropertyChanged("DisabledValue");
            }
        }

        [XmlElementAttribute(ElementName = "enabledList")]
        [DataMemberAttribute]
        public ValueList EnabledList
        {
            get
            {
                return this.enabledListField;
            }
            set
            {
                this.enabledListField = value;
                this.RaisePropertyChanged("EnabledList");
            }
        }

        [XmlElementAttribute(ElementName = "disabledList")]
        [DataMemberAttribute]
        public ValueList DisabledList
        {
            get
            {
                return this.disabledListField;
            }
            set
            {
                this.disabledListField = value;
                this.RaisePropertyChanged("DisabledList");
            }
        }

        /// <summary>
        /// XmlSerializer chooses the concrete type from the item name, so text becomes a
        /// TextElement. An Element subtype missing from this list cannot be written. The data
        /// contract serializer resolves subtypes through DynamicKnownType instead.
        /// </summary>
        [XmlArrayAttribute(ElementName = "elements")]
        [XmlArrayItemAttribute("boolean", typeof(BooleanElement))]
        [XmlArrayItemAttribute("decimal", typeof(DecimalElement))]
        [XmlArrayItemAttribute("enum", typeof(EnumerationElement))]
        [XmlArrayItemAttribute("text", typeof(TextElement))]
        [XmlArrayItemAttribute("list", typeof(ListElement))]
        [XmlArrayItemAttribute("longDecimal", typeof(LongDecimalElement))]
        [XmlArrayItemAttribute("multiText", typeof(MultiTextElement))]
        [DataMemberAttribute]
        [DynamicKnownType]
        public List<Element> Elements
        {
            get
            {
                return this.elementsField;
            }
            set
            {
                // Only replacing the list raises PropertyChanged. Adding or removing items does
                // not, since List raises no change events.
                this.elementsField = value;
                this.RaisePropertyChanged("Elements");
            }
        }
    }
}
