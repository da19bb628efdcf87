/*
 * Describes a multi-line text box presentation element with two XML attributes, showAsDialog and
 * defaultHeight; each setter stores the new value and then calls the inherited
 * RaisePropertyChanged with the property's name.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy.Presentation {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
    public class MultiTextBox : PresentationElement {
        
        private bool showAsDialogField;
        
        private uint defaultHeightField;

        /// <summary>
        /// These starting values match the DefaultValue attributes below, so XmlSerializer leaves
        /// out an attribute still at its default, and reading XML without it gives back the same
        /// value.
        /// </summary>
        public MultiTextBox() {
            this.showAsDialogField = false;
            this.defaultHeightField = ((uint)(3));
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "showAsDialog")]
        [DefaultValue(false)]
        [DataMember]
        public bool ShowAsDialog {
            get {
                return this.showAsDialogField;
            }
            set {
                this.showAsDialogField = value;
                this.RaisePropertyChanged("ShowAsDialog");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "defaultHeight")]
        [DefaultValue(typeof(uint), "3")]
        [DataMember]
        public uint DefaultHeight {
            get {
                return this.defaultHeightField;
            }
            set {
                this.defaultHeightField = value;
                this.RaisePropertyChanged("DefaultHeight");
            }
        }
    }
}
