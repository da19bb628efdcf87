/*
 * Keeps a list of certificate thumbprint strings in an ObservableCollection exposed as a data
 * member. The setter replaces the whole collection and raises a change notification, and the
 * constructor starts it empty. Legacy XML follows the base output with one dc element per entry.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections.ObjectModel;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    /// <summary>
    /// This filter type lets the user specify the thumbprints of digital signatures that are trusted by the system.
    /// </summary>
    [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/FileInventory/Filters/")]
    [Guid("4128878C-2CA4-4813-9A14-17CC59286853")]
    public class SecurityCatalogFilterContract : DynamicFileFilterContract
    {
        private ObservableCollection<string> _digitalCerts;

        [DataMember]
        public ObservableCollection<string> DigitalCertThumprints
        {
            get { return _digitalCerts; }
            set
            {
                _digitalCerts = value;
                NotifyPropertyChanged("DigitalCertThumprints");
            }
        }

        public SecurityCatalogFilterContract()
        {
            this.DigitalCertThumprints = new ObservableCollection<string>();
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            // Entries go out in collection order, each string written as given into the sha1
            // attribute. Two entries give two sibling dc elements, and an empty list writes
            // nothing after the base content.
            foreach (var thumbprint in _digitalCerts)
            {
                xmlWriter.WriteStartElement("dc");
                xmlWriter.WriteAttributeString("sha1", thumbprint);
                xmlWriter.WriteEndElement(); // dc
            }
        }
    }
}
