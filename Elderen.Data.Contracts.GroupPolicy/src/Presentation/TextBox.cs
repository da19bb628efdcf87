/*
 * Describes a single-line text box presentation element whose label and default value are written
 * as child XML elements, not attributes; each setter stores the string and then calls the
 * inherited RaisePropertyChanged with the property's name.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy.Presentation {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
    public class TextBox : PresentationElement {
        
        /// <summary>
        /// Both fields stay null until set, and a null string is left out of the XML output rather
        /// than written as an empty element.
        /// </summary>
        private string labelField;
        
        private string defaultValueField;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "label")]
        [DataMember]
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                this.RaisePropertyChanged("Label");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "defaultValue")]
        [DataMember]
        public string DefaultValue {
            get {
                return this.defaultValueField;
            }
            set {
                this.defaultValueField = value;
                this.RaisePropertyChanged("DefaultValue");
            }
        }
    }
}
