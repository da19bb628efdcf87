/*
 * Encrypt-files action that reuses the file filter settings of FileFilterActionContract and only
 * wraps their legacy XML in an encryptFiles element.
 */
using Elderen.Data.Contracts.Agent.ApplicationControl.Actions;
using System.Xml;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid( "8e11eaa6-bc3f-434c-8313-1f42902ab4b9" )]
    public class EncryptApplicationFilesContract : FileFilterActionContract
    {
        public EncryptApplicationFilesContract()
            : base()
        {
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            // This element is opened before the base call, so everything the base chain writes,
            // including filePath, driveTypes and fileExtns, ends up inside encryptFiles.
            xmlWriter.WriteStartElement(XmlConstants.EncryptApplicationFiles);
            base.OnGetLegacyClientXml(xmlWriter);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Hides the base class's nested XmlConstants, so the name XmlConstants in this class
        /// resolves to this type.
        /// </summary>
        protected class XmlConstants
        {
            private XmlConstants() { }
            public static string EncryptApplicationFiles { get { return "encryptFiles"; } }
        }
    }
}
