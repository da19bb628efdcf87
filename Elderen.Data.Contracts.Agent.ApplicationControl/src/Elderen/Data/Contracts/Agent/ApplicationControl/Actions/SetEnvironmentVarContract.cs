/*
 * Action that sets an environment variable. It holds the variable's name and value and writes them
 * as varName and varValue elements after the base class's legacy XML.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("f76ce8f6-ef38-4334-9e12-4eaa14b48566")]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    public class SetEnvironmentVarContract : ApplicationActionContract
    {
        /// <summary>
        /// Not validated here, so any string, including null, is stored as given.
        /// </summary>
        private string _varName;
        [DataMember]
        public string VarName
        {
            get { return _varName; }
            set { _varName = value; NotifyPropertyChanged("VarName"); }
        }

        private string _varValue;
        [DataMember]
        public string VarValue
        {
            get { return _varValue; }
            set { _varValue = value; NotifyPropertyChanged("VarValue"); }
        }
        
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // Both elements are always written, name first; a null value yields an empty element.
            xmlWriter.WriteElementString("varName", _varName);
            xmlWriter.WriteElementString("varValue", _varValue);
        }

        public SetEnvironmentVarContract()
        {
        }
    }
}
