using System.ComponentModel;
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
    /// This element describes an option that presents a control that has a particular registry key and value assigned when selected and another, different registry key and value when the option is cleared.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/Elements/")]
    public class BooleanElement : Element
    {
        /// <summary>
        /// All four are independent and may be null; nothing here requires a value or a list for
        /// either state.
        /// </summary>
        private GroupPolicyValue _trueGroupPolicyValueField;
        private GroupPolicyValue _falseGroupPolicyValueField;
        private ValueList trueListField;
        private ValueList falseListField;
        private bool requiredField;

        /// <summary>
        /// Leaves Required false and all values and lists null.
        /// </summary>
        public BooleanElement()
        {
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
            // With DefaultValue(false), XmlSerializer omits "required" when it is false, and a
            // missing attribute reads back as false.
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

        /// <summary>
        /// Gets or sets the true value.
        /// </summary>
        /// <value>
        /// The true value.
        /// </value>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "trueValue")]
        [DataMemberAttribute]
        public GroupPolicyValue TrueValue
        {
            // Written as a "trueValue" child element. XmlSerializer omits it when null, but the
            // data contract writes null explicitly because EmitDefaultValue is left true.
            get
            {
                return this._trueGroupPolicyValueField;
            }
            set
            {
                this._trueGroupPolicyValueField = value;
                this.RaisePropertyChanged("TrueValue");
            }
        }

        /// <summary>
        /// Gets or sets the false value.
        /// </summary>
        /// <value>
        /// The false value.
        /// </value>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "falseValue")]
        [DataMemberAttribute]
        public GroupPolicyValue FalseValue
        {
            get
            {
                return this._falseGroupPolicyValueField;
            }
            set
            {
                this._falseGroupPolicyValueField = value;
                this.RaisePropertyChanged("FalseValue");
            }
        }

        /// <summary>
        /// Gets or sets the true list.
        /// </summary>
        /// <value>
        /// The true list.
        /// </value>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "trueList")]
        [DataMemberAttribute]
        public ValueList TrueList
        {
            // Replacing the list raises TrueList; edits inside the existing list do not raise
            // TrueList.
            get
            {
                return this.trueListField;
            }
            set
            {
                this.trueListField = value;
                this.RaisePropertyChanged("TrueList");
            }
        }

        /// <summary>
        /// Gets or sets the false list.
        /// </summary>
        /// <value>
        /// The false list.
        /// </value>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "falseList")]
        [DataMemberAttribute]
        public ValueList FalseList
        {
            get
            {
                return this.falseListField;
            }
            set
            {
                this.falseListField = value;
                this.RaisePropertyChanged("FalseList");
            }
        }
    }
}
