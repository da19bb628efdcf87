/*
 * Action that assigns a classification string and writes it for the legacy client as one
 * classification element after the base output.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid( "b1669616-ff86-4657-a4ce-22b1c481c953" )]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    public class SetApplicationClassificationContract : ApplicationActionContract
    {
        /// <summary>
        /// Nested and private, so the element name can only be reached from this class.
        /// </summary>
        private static class XmlConstants
        {
            public static string ApplicationClassification { get { return "classification"; } }
        }

        private string _applicationClassification;
        [DataMember]
        public string ApplicationClassification
        {
            get { return _applicationClassification; }
            set { _applicationClassification = value; NotifyPropertyChanged( "ApplicationClassification" ); }
        }

        public SetApplicationClassificationContract()
        {
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // Always written. A null classification gives an empty element, and the writer escapes
            // special characters in the text.
            xmlWriter.WriteElementString(SetApplicationClassificationContract.XmlConstants.ApplicationClassification, _applicationClassification);
        }
    }
}
