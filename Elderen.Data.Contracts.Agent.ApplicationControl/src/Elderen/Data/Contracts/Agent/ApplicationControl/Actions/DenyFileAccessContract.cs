/*
 * Extends FileFilterActionContract with separate deny-read and deny-write flags.
 * OnGetLegacyClientXml wraps everything, including the base output, inside a single denyFileAccess
 * element. The flags are written after the base content.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Xml;

using Elderen.Utils;
using Elderen.Serialization;
using Elderen.Data.Contracts.Agent;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("35df70f8-8f08-49e0-ac89-e561c9f5ac76")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class DenyFileAccessContract : FileFilterActionContract
    {
        private Boolean _denyRead;
        private Boolean _denyWrite;

        [DataMember]
        public Boolean DenyWrite
        {
            get { return _denyWrite; }
            set { _denyWrite = value; NotifyPropertyChanged("DenyWrite"); }
        }

        [DataMember]
        public Boolean DenyRead
        {
            get { return _denyRead; }
            set { _denyRead = value; NotifyPropertyChanged("DenyRead"); }
        }

        public DenyFileAccessContract() : base()
        {
        }

        #region legacy serialization
        protected class XmlConstants
        {
            private XmlConstants() { }

            public static String DenyFileAccess {get { return "denyFileAccess"; } }
            public static String sDenyRead { get { return "denyRead"; } }
            public static String sDenyWrite { get { return "denyWrite"; } }
        }

        /// <summary>
        /// Opens denyFileAccess before calling the base, so whatever the base writes ends up nested
        /// inside it. Swapping these two calls would move the base output outside the element.
        /// </summary>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(XmlConstants.DenyFileAccess);

            base.OnGetLegacyClientXml(xmlWriter);

            // Written as child elements, not attributes. DenyRead true with DenyWrite false gives
            // denyRead "True" and denyWrite "False".
            xmlWriter.WriteElementString(XmlConstants.sDenyRead, DenyRead.ToString());
            xmlWriter.WriteElementString(XmlConstants.sDenyWrite, DenyWrite.ToString());

            xmlWriter.WriteEndElement();
        } 
        #endregion
    }
}
