/*
 * Describes a Unix file-owner filter as owner and group account lists plus a negation flag, all
 * data members with change notification. The constructor starts both lists empty so serialization
 * can enumerate them. The legacy writer nests both lists under a fileOwnerUnixFilter element after
 * the base output.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;
using System.Xml;
using Elderen.Data.Contracts.Agent.Principals;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("bf071eae-6ee9-47db-9705-a61087e2a0a2")]
    public class FileOwnerUnixFilterContract : DynamicFileFilterContract
    {
        protected const string sOwnerAccounts = "ownerAccounts";
        protected const string sGroupAccounts = "groupAccounts";
        protected const string sFilter = "fileOwnerUnixFilter";

        #region Field(s)

        /// <summary>
        /// Written as the negMatch attribute, True or False, on the fileOwnerUnixFilter element.
        /// </summary>
        private bool _isNegativeMatch;
        private ObservableCollection<BuiltinAccount> _ownerAccounts;
        private ObservableCollection<BuiltinAccount> _groupAccounts;

        #endregion

        #region Property(s)

		[DataMember]
        public ObservableCollection<BuiltinAccount> OwnerAccounts
        {
            get
            {
                return this._ownerAccounts;
            }
            set
            {
                this._ownerAccounts = value;
                NotifyPropertyChanged("OwnerAccounts");
            }
        }

		[DataMember]
        public ObservableCollection<BuiltinAccount> GroupAccounts
        {
            get
            {
                return this._groupAccounts;
            }
            set
            {
                this._groupAccounts = value;
                NotifyPropertyChanged("GroupAccounts");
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

        public FileOwnerUnixFilterContract()
        {
            OwnerAccounts = new ObservableCollection<BuiltinAccount>();
            GroupAccounts = new ObservableCollection<BuiltinAccount>();
        }
        #endregion

        /// <summary>
        /// Output shape: the base output, then fileOwnerUnixFilter with negMatch, containing
        /// ownerAccounts and then groupAccounts. Each holds one acc element per account, written by
        /// the account's own ToXml. Owners and groups stay in separate elements, so a reader can
        /// tell them apart. Both lists must be non-null at this point.
        /// </summary>
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // The outer element opened here is closed by the final WriteEndElement, so the two
            // inner start and end pairs must stay balanced between them.
            xmlWriter.WriteStartElement(sFilter);
            xmlWriter.WriteAttributeString("negMatch", _isNegativeMatch.ToString());
            xmlWriter.WriteStartElement(sOwnerAccounts);
            foreach (BuiltinAccount account in OwnerAccounts)
            {
                account.ToXml(xmlWriter, "acc");
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(sGroupAccounts);
            foreach (BuiltinAccount account in GroupAccounts)
            {
                account.ToXml(xmlWriter, "acc");
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }
    }
}
