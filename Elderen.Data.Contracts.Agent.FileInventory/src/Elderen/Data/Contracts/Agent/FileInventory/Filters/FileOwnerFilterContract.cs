/*
 * Describes a Windows file-owner filter as three account lists and a negation flag, each published
 * as a data member with change notification. The constructor creates all three lists empty, so the
 * legacy XML writer can enumerate them without null checks. That writer emits the base output,
 * then one fileOwnerFilter element. The element holds the builtin accounts, and separately the
 * user groups and well-known accounts merged into a single accounts element.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Principals;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("7f0e2420-70fe-4f49-930b-e3a980957385")]
    public class FileOwnerFilterContract : DynamicFileFilterContract
    {
        protected const string sBuiltinAccounts = "builtinAccounts";
        protected const string sWellKnownAccounts = "wellKnownAccounts";
        protected const string sBuiltinAccount = "builtinAccount";
        protected const string sFilter = "fileOwnerFilter";
        protected const string sAccounts = "accounts";
        #region Field(s)

        /// <summary>
        /// Written as the negMatch attribute, True or False, on the fileOwnerFilter element.
        /// </summary>
        private bool _isNegativeMatch;
        private ObservableCollection<BuiltinAccount> _builtInAccounts;
        private ObservableCollection<SidAccount> _wellKnownAccounts;
        private ObservableCollection<SidAccount> _userGroups;
        #endregion

        #region Property(s)

		[DataMember]
        public ObservableCollection<SidAccount> UserGroups
        {
            get
            {
                return this._userGroups;
            }
            set
            {
                this._userGroups = value;
                NotifyPropertyChanged("UserGroups");
            }
        }

		[DataMember]
        public ObservableCollection<BuiltinAccount> BuiltinAccounts
        {
            get
            {
                return this._builtInAccounts;
            }
            set
            {
                this._builtInAccounts = value;
                NotifyPropertyChanged("BuiltInAccounts");
            }
        }

		[DataMember]
        public ObservableCollection<SidAccount> WellKnownAccounts
        {
            get
            {
                return this._wellKnownAccounts;
            }
            set
            {
                this._wellKnownAccounts = value;
                NotifyPropertyChanged("WellKnownAccounts");
            }
        }

		[DataMember]
        public bool IsNegativeMatch
        {
            get
            {
                return this._isNegativeMatch;
            }
            set
            {
                this._isNegativeMatch = value;
                NotifyPropertyChanged("IsNegativeMatch");
            }
        }

        #endregion

        #region Constructor(s)

        public FileOwnerFilterContract()
        {
            BuiltinAccounts = new ObservableCollection<BuiltinAccount>();
            UserGroups = new ObservableCollection<SidAccount>();
            WellKnownAccounts = new ObservableCollection<SidAccount>();
        }
        #endregion
        /// <summary>
        /// Each account writes itself through its own ToXml, using the element name acc. All three
        /// lists must be non-null here, because the loops enumerate them directly.
        /// </summary>
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // Nesting matters here. fileOwnerFilter opens on this line and its closing
            // WriteEndElement is the last call, so any new child element has to be written before
            // that final call.
            xmlWriter.WriteStartElement(sFilter);
            xmlWriter.WriteAttributeString("negMatch", _isNegativeMatch.ToString());
            xmlWriter.WriteStartElement(sBuiltinAccounts);
            foreach (BuiltinAccount account in BuiltinAccounts)
            {
                account.ToXml(xmlWriter, "acc");
            }
            xmlWriter.WriteEndElement();
            // User groups are written before well-known accounts, under the same accounts element
            // and with the same acc name. The reader therefore sees one combined list, and this
            // output does not keep the split between the two properties.
            xmlWriter.WriteStartElement(sAccounts);
            foreach (SidAccount account in UserGroups)
            {
                account.ToXml(xmlWriter, "acc");
            }
            foreach (SidAccount account in WellKnownAccounts)
            {
                account.ToXml(xmlWriter, "acc");
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }
    }
}
