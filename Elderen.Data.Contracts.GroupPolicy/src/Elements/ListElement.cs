/*
 * Describes a list-entry option of a policy definition, with an optional value prefix and three
 * flags (additive, expandable and explicitValue) that are serialized both as XML attributes and as
 * data members. Every setter stores the new value and then raises a change notification named
 * after the property through the inherited RaisePropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Elderen;
using Elderen.Data;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy.Elements
{
    /// <summary>
    /// The list element describes an option that presents a tool to enter a list of values, which may result in several registry values.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/Elements/")]
    public class ListElement : Element
    {
        private string valuePrefixField;
        private bool additiveField;
        private bool expandableField;
        private bool explicitValueField;

        /// <summary>
        /// The flags are set to false to agree with their DefaultValue(false) attributes, so
        /// XmlSerializer omits them when false and a missing attribute reads back as false.
        /// ValuePrefix is not assigned and stays null.
        /// </summary>
        public ListElement()
        {
            this.additiveField = false;
            this.expandableField = false;
            this.explicitValueField = false;
        }

        /// <summary>
        /// ValuePrefix has no DefaultValue, so XmlSerializer writes it whenever it is non-null and
        /// omits it only while it is null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "valuePrefix")]
        [DataMemberAttribute]
        public string ValuePrefix
        {
            get
            {
                return this.valuePrefixField;
            }
            set
            {
                this.valuePrefixField = value;
                // The change notification names the property by a string literal, which must be
                // edited by hand if the property is renamed.
                this.RaisePropertyChanged("ValuePrefix");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "additive")]
        [DefaultValue(false)]
        [DataMemberAttribute]
        public bool Additive
        {
            get
            {
                return this.additiveField;
            }
            set
            {
                this.additiveField = value;
                this.RaisePropertyChanged("Additive");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "expandable")]
        [DefaultValue(false)]
        [DataMemberAttribute]
        public bool Expandable
        {
            get
            {
                return this.expandableField;
            }
            set
            {
                this.expandableField = value;
                this.RaisePropertyChanged("Expandable");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "explicitValue")]
        [DefaultValue(false)]
        [DataMemberAttribute]
        public bool ExplicitValue
        {
            get
            {
                return this.explicitValueField;
            }
            set
            {
                this.explicitValueField = value;
                this.RaisePropertyChanged("ExplicitValue");
            }
        }
    }
}
