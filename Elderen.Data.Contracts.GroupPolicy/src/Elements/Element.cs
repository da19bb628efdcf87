using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Elderen;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy.Elements
{
    /// <summary>
    /// An <see cref="Element"/> represents a top level elements that group policy indentifies as being configured.
    /// </summary>
    [Serializable()]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/Elements/")]
    [DynamicKnownTypeAttribute()]
    public class Element : BaseGroupPolicyContract
    {
        /// <summary>
        /// These four attributes are inherited by every option type, so derived classes serialize
        /// them alongside their own.
        /// </summary>
        private string idField;
        private string clientExtensionField;
        private string keyField;
        private string valueNameField;

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "id")]
        [DataMemberAttribute]
        public string Id
        {
            get
            {
                return this.idField;
            }
            // Setters do no validation. Null is accepted, and XmlSerializer then omits the
            // attribute.
            set
            {
                this.idField = value;
                // Notification strings must match the property names exactly, since listeners
                // compare on them.
                this.RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or sets the client extension.
        /// </summary>
        /// <value>
        /// The client extension.
        /// </value>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "clientExtension")]
        [DataMemberAttribute]
        public string ClientExtension
        {
            get
            {
                return this.clientExtensionField;
            }
            set
            {
                this.clientExtensionField = value;
                this.RaisePropertyChanged("ClientExtension");
            }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "key")]
        [DataMemberAttribute]
        public string Key
        {
            // Registry key this option sets; ValueName names the value inside it.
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

        /// <summary>
        /// Gets or sets the name of the value.
        /// </summary>
        /// <value>
        /// The name of the value.
        /// </value>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "valueName")]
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
