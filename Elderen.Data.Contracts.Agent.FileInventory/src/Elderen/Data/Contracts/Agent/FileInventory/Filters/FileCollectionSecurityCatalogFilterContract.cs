/*
 * Carries a catalog file's SHA-256 hex string and an optional subsystem id as data members. After
 * the base output, it writes each one into the legacy client XML only when it is present. The
 * class is sealed, so no subclass can extend this output.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("2930dbc6-4a63-48b8-81eb-22d612f7ef36")]
    public sealed class FileCollectionSecurityCatalogFilterContract : DynamicFileFilterContract
    {
        private string _CatalogFileSHA256Hex;
        private System.Guid? _SubsystemId;

        [DataMember]
        public string CatalogFileSHA256Hex
        {
            set
            {
                this._CatalogFileSHA256Hex = value;
                this.NotifyPropertyChanged("CatalogFileSHA256Hex");
            }
            get
            {
                return this._CatalogFileSHA256Hex;
            }
        }

        [DataMember]
        public System.Guid? SubsystemId
        {
            set
            {
                this._SubsystemId = value;
                this.NotifyPropertyChanged("SubsystemId");
            }
            get
            {
                return this._SubsystemId;
            }
        }

        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // An absent value produces no element at all rather than an empty one. A set
            // SubsystemId is written in the Guid default format, with hyphens and no braces.
            if (this.CatalogFileSHA256Hex != null)
            {
                xmlWriter.WriteElementString("catalogFileSHA256Hex", this.CatalogFileSHA256Hex);
            }
            if (this.SubsystemId.HasValue)
            {
                xmlWriter.WriteElementString("subsystemId", this.SubsystemId.Value.ToString());
            }
        }
    }
}
