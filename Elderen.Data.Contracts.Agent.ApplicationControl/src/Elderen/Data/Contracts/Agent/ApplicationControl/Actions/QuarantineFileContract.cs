/*
 * Quarantine action that either uses a default location or names a file path. It serializes
 * through the data contract and is written for the legacy client as a quarantineFile element after
 * the base output.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Runtime.InteropServices;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid( "4a311eef-4cdd-4752-a2e3-f2ca30221ba7" )]
    public class QuarantineFileContract : ApplicationActionContract
    {
        private string _filePath;
        [DataMember]
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; NotifyPropertyChanged("FilePath"); }
        }


        private bool _useDefaultPath;
        [DataMember]
        public bool UseDefaultPath
        {
            get { return _useDefaultPath; }
            set { _useDefaultPath = value; NotifyPropertyChanged("UseDefaultPath"); }
        }

        public QuarantineFileContract()
        {
 
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteStartElement(XmlConstants.QuarantineFile);

            xmlWriter.WriteStartElement(XmlConstants.FilePath);
            // The useDefault attribute is always written, as "True" or "False".
            xmlWriter.WriteAttributeString(XmlConstants.FilePathUseDefault,UseDefaultPath.ToString());
            
            // When UseDefaultPath is true, FilePath is ignored even if it is set, and the filePath
            // element gets no text.
            if (!UseDefaultPath)
            {
                // CDATA leaves the path unescaped. A null path writes an empty CDATA block, and a
                // path that contains the CDATA end sequence makes the writer throw.
                xmlWriter.WriteCData(FilePath);
            }

            // </filePath>
            xmlWriter.WriteEndElement();

            // </quarantineFile>
            xmlWriter.WriteEndElement();
        }

        private class XmlConstants
        {
            public static string QuarantineFile { get { return "quarantineFile";} }
            public static string FilePath { get { return "filePath";} }
            public static string FilePathUseDefault { get { return "useDefault"; } }
        }
    }
}
