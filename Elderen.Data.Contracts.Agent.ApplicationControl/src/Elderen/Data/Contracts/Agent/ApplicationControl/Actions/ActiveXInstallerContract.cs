/*
 * Holds three lists of component Guids for an ActiveX install action: those to install silently,
 * those to install with elevation, and those to deny. It carries them both as data contract
 * members and, through OnGetLegacyClientXml, as a flat XML list. The constructor starts every list
 * empty. The setters still accept null, so the XML writer checks each list before it loops. The
 * XML is written in a fixed order: silent entries, then elevated entries, then deny entries, all
 * inside one components element.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Xml;
using System.Runtime.Serialization;

using Elderen.Utils;
using Elderen.Serialization;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("5689cb7a-36ac-4d01-af15-55eb203b6c54")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class ActiveXInstallerContract : ApplicationActionContract
    {
        /// <summary>
        /// Backing fields for the three Guid lists. Each setter replaces the whole collection and
        /// raises a change notification under the public property name, so a caller that holds the
        /// old collection no longer sees updates.
        /// </summary>
        private ObservableCollection<Guid> _silentInstallComponents;
        private ObservableCollection<Guid> _elevatedInstallComponents;
        private ObservableCollection<Guid> _denyComponents;

        [DataMember]
        public ObservableCollection<Guid> DenyComponentIds
        {
            get { return _denyComponents; }
            set { _denyComponents = value; NotifyPropertyChanged("DenyComponentIds"); }
        }

        [DataMember]
        public ObservableCollection<Guid> ElevatedInstallComponentIds
        {
            get { return _elevatedInstallComponents; }
            set { _elevatedInstallComponents = value; NotifyPropertyChanged("ElevatedInstallComponentIds"); }
        }

        [DataMember]
        public ObservableCollection<Guid> SilentInstallComponentIds
        {
            get { return _silentInstallComponents; }
            set { _silentInstallComponents = value; NotifyPropertyChanged("SilentInstallComponentIds"); }
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so a fresh instance is never
        /// null-valued and each assignment also raises its change notification.
        /// </summary>
        public ActiveXInstallerContract()
        {
            this.SilentInstallComponentIds = new ObservableCollection<Guid>();
            this.ElevatedInstallComponentIds = new ObservableCollection<Guid>();
            this.DenyComponentIds = new ObservableCollection<Guid>();
        }

        /// <summary>
        /// Element and attribute names for the XML written below; this class is private to the
        /// contract by default.
        /// </summary>
        class XmlConstants
        {
            public static String Components { get { return "components"; } }
            public static String Deny { get { return "deny"; } }
            public static String Guid { get { return "guid"; } }
            public static String Elevated { get { return "elevated"; } }
            public static String Silent { get { return "silent"; } }
        }

        /// <summary>
        /// Writes the base output first, then one components element. Inside it, each Guid becomes
        /// an empty element named silent, elevated or deny, with a guid attribute. When all three
        /// lists are empty or null, the result is an empty components element.
        /// </summary>
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteStartElement(XmlConstants.Components);

            if (this.SilentInstallComponentIds != null)
            {
                foreach (Guid id in this.SilentInstallComponentIds)
                {
                    xmlWriter.WriteStartElement(XmlConstants.Silent);
                    // The "B" format gives 32 hex digits in hyphenated groups, wrapped in braces,
                    // so every guid attribute carries the braces.
                    xmlWriter.WriteAttributeString(XmlConstants.Guid, id.ToString("B"));
                    xmlWriter.WriteEndElement();
                }
            }

            if (this.ElevatedInstallComponentIds != null)
            {
                foreach (Guid id in this.ElevatedInstallComponentIds)
                {
                    xmlWriter.WriteStartElement(XmlConstants.Elevated);
                    xmlWriter.WriteAttributeString(XmlConstants.Guid, id.ToString("B"));
                    xmlWriter.WriteEndElement();
                }
            }

            if (this.DenyComponentIds != null)
            {
                foreach (Guid id in this.DenyComponentIds)
                {
                    xmlWriter.WriteStartElement(XmlConstants.Deny);
                    xmlWriter.WriteAttributeString(XmlConstants.Guid, id.ToString("B"));
                    xmlWriter.WriteEndElement();
                }
            }

            xmlWriter.WriteEndElement();
        }
    }
}
