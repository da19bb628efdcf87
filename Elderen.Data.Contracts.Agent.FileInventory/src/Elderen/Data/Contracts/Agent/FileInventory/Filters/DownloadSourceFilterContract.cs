/*
 * Describes a download-source filter that is either a plain existence check or a host to compare
 * against using a numeric compare option. The legacy XML always carries the existence flag and
 * adds the host details only when that flag is off. Property setters raise change notification so
 * bound views update.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("bed5cf0e-259a-45c1-9086-a81363c1e94c")]
    public class DownloadSourceFilterContract : DynamicFileFilterContract
    {
        #region Field(s)
        private int? _option;
        private string _host;
        private bool _existenceCheck;
        #endregion

        #region Property(s)
        [DataMember]
        public string Host
        {
            get { return this._host; }
            set
            {
                this._host = value;
                NotifyPropertyChanged("Host");
            }
        }
        [DataMember]
        public int? CompareOption
        {
            get { return this._option; }
            set
            {
                this._option = value;
                NotifyPropertyChanged("CompareOption");
            }
        }
        /// <summary>
        /// EmitDefaultValue false drops this member from the data contract output when it is false,
        /// so a reader sees it only when it is true.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool ExistenceCheck
        {
            get { return _existenceCheck; }
            set
            {
                _existenceCheck = value;
                NotifyPropertyChanged("ExistenceCheck");
            }
        }
        #endregion

        #region Methods: XML Serialization
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            xmlWriter.WriteElementString(XmlConstants.ExistenceCheck, _existenceCheck.ToString());
            // Example: ExistenceCheck false, CompareOption 2 and Host h give existenceCheck False,
            // followed by a host element with compareOption="2" and a CDATA body h. A null
            // CompareOption prints an empty attribute, because a nullable without a value formats
            // as an empty string.
            if (!ExistenceCheck)
            {
                xmlWriter.WriteStartElement(XmlConstants.Host);
                xmlWriter.WriteAttributeString(XmlConstants.CompareOption, CompareOption.ToString());
                xmlWriter.WriteCData(Host);
                xmlWriter.WriteEndElement();
            }
        }
        #endregion

        private class XmlConstants
        {
            #region Constructor(s)
            #endregion
            #region Field(s)
            #endregion
            #region Property(s)
            public static string ExistenceCheck { get { return "existenceCheck"; } }
            public static string Host { get { return "host"; } }
            public static string CompareOption { get { return "compareOption"; } }
            #endregion
        }
    }
}
