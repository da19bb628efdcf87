/*
 * Describes a number-entry option of a policy definition as a contract that can be written as XML
 * attributes or as a data contract. Five settings (required, minValue, maxValue, storeAsText and
 * soft) each live in a private field that the constructor preloads with the same default the
 * matching DefaultValue attribute declares. Each setter stores the new value and then raises a
 * change notification through the inherited RaisePropertyChanged.
 */
using System;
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
    /// This element describes an option that allows users to enter a number value.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/Elements/")]
    public class DecimalElement : Element
    {
        private bool requiredField;
        private uint minValueField;
        private uint maxValueField;
        private bool storeAsTextField;
        private bool softField;

        /// <summary>
        /// These values must match the DefaultValue attributes below. XmlSerializer leaves out an
        /// attribute whose value equals its declared default, and when reading it leaves a missing
        /// attribute at whatever the constructor set, so a mismatch would change the value on a
        /// round trip.
        /// </summary>
        public DecimalElement()
        {
            this.requiredField = false;
            this.minValueField = ((uint)(0));
            this.maxValueField = ((uint)(9999));
            this.storeAsTextField = false;
            this.softField = false;
        }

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

        /// <summary>
        /// The default is given as a type plus a string so that it becomes a uint; a bare 0 literal
        /// would be an int and would not compare equal to the uint property value.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "minValue")]
        [DefaultValue(typeof(uint), "0")]
        [DataMemberAttribute]
        public uint MinValue
        {
            get
            {
                return this.minValueField;
            }
            set
            {
                this.minValueField = value;
                this.RaisePropertyChanged("MinValue");
            }
        }

        /// <summary>
        /// Nothing here compares MaxValue with MinValue; with the defaults the span is 0 to 9999,
        /// and as a uint neither bound can be negative.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "maxValue")]
        [DefaultValue(typeof(uint), "9999")]
        [DataMemberAttribute]
        public uint MaxValue
        {
            get
            {
                return this.maxValueField;
            }
            set
            {
                this.maxValueField = value;
                this.RaisePropertyChanged("MaxValue");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "storeAsText")]
        [DefaultValue(false)]
        [DataMemberAttribute]
        public bool StoreAsText
        {
            get
            {
                return this.storeAsTextField;
            }
            set
            {
                this.storeAsTextField = value;
                this.RaisePropertyChanged("StoreAsText");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "soft")]
        [DefaultValue(false)]
        [DataMemberAttribute]
        public bool Soft
        {
            get
            {
                return this.softField;
            }
            set
            {
                this.softField = value;
                this.RaisePropertyChanged("Soft");
            }
        }
    }
}
