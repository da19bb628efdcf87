using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Elderen;
using Elderen.Data;
using Elderen.Data.Contracts.GroupPolicy;

namespace Elderen.Data.Contracts.GroupPolicy.Elements
{
    /// <summary>
    /// The enumeration element describes a list of items to select from. The user selects one item from an option list. The Item element provides the key/value pair for each item.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/Elements/")]
    public class EnumerationElement : Element
    {
        /// <summary>
        /// Items keep document order; there is no check for duplicate display names or values.
        /// </summary>
        private EnumerationElementItem[] itemField;
        private bool requiredField;

        /// <summary>
        /// Only Required is set; Item stays null until assigned, and data-contract deserialization
        /// does not run this constructor.
        /// </summary>
        public EnumerationElement()
        {
            this.requiredField = false;
        }

        /// <summary>
        /// Gets or sets the item.
        /// </summary>
        /// <value>
        /// The item.
        /// </value>
        [System.Xml.Serialization.XmlElementAttribute("item")]
        [DataMemberAttribute]
        public EnumerationElementItem[] Item
        {
            get
            {
                return this.itemField;
            }
            // Replacing the array raises Item; changing an entry in place does not.
            set
            {
                this.itemField = value;
                this.RaisePropertyChanged("Item");
            }
        }

        /// <summary>
        /// Gets or sets the required.
        /// </summary>
        /// <value>
        /// The required.
        /// </value>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "required")]
        [DefaultValue(false)]
        [DataMemberAttribute]
        public bool Required
        {
            get
            {
                return this.requiredField;
            }
            set
            {
                this.requiredField = value;
                this.RaisePropertyChanged("Required");
            }
        }
    }

    /// <summary>
    /// An enumeration element item.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/Elements/")]
    public class EnumerationElementItem : BaseGroupPolicyContract
    {
        /// <summary>
        /// Value and ValueList may both be set or both be null; nothing here enforces one or the
        /// other.
        /// </summary>
        private GroupPolicyValue _groupPolicyValueField;
        private ValueList valueListField;
        private string displayNameField;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        [System.Xml.Serialization.XmlElementAttribute(ElementName="value")]
        [DataMemberAttribute(EmitDefaultValue=false)]
        public GroupPolicyValue Value
        {
            get
            {
                return this._groupPolicyValueField;
            }
            set
            {
                this._groupPolicyValueField = value;
                this.RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets the value list.
        /// </summary>
        /// <value>
        /// The value list.
        /// </value>
        [System.Xml.Serialization.XmlElementAttribute(ElementName="valueList")]
        [DataMemberAttribute(EmitDefaultValue=false)]
        public ValueList ValueList
        {
            get
            {
                return this.valueListField;
            }
            set
            {
                this.valueListField = value;
                this.RaisePropertyChanged("ValueList");
            }
        }
        
        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="displayName")]
        [DataMemberAttribute]
        public string DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
                this.RaisePropertyChanged("DisplayName");
            }
        }
    }
}
