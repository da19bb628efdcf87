/*
 * Holds user-context criteria, namely builtin accounts, domain group entries, local account names,
 * local group names and local UID strings, plus all-required and negative-match flags. Only
 * BuiltinAccounts is created by the constructor; every other collection stays null until it is
 * assigned. OnGetLegacyClientXml writes the base content and then one userContextUnixFilter
 * element with two flag attributes and three child list elements: builtin accounts, local account
 * names and local group names.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Principals;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Filters/")]
    [Guid("247588b7-bcf5-407f-9a70-abc6a9393811")]
    public class UserContextUnixFilterContract : ProcessContextFilterBaseContract
    {
        /// <summary>
        /// The root name userContextUnixFilter keeps this output apart from the userContextFilter
        /// element written by UserContextFilterContract, while the list element names match those
        /// used there.
        /// </summary>
        static class XmlConstants
        {
            public const string BuiltinAccounts = "builtinAccounts";
            public const string Filter = "userContextUnixFilter";
            public const string SpecificLocalAccountNames = "specificLocalAccountNames";
            public const string SpecificLocalGroupNames = "specificLocalGroupNames";
        }

        bool _isNegativeMatch;
        bool _isAllRequired;
        ObservableCollection<BuiltinAccount> _builtinAccounts;
        ObservableCollection<string> _specificLocalAccountNames;
        ObservableCollection<string> _specificLocalGroupNames;
        ObservableCollection<string> _specificLocalUIDs;
        /// <summary>
        /// Holds UserContextFilterGroupEntry records, each with an account name, SID and two domain
        /// names in the data contract.
        /// </summary>
        ObservableCollection<UserContextFilterGroupEntry> _DomainGroups;

        [DataMember]
        public ObservableCollection<BuiltinAccount> BuiltinAccounts
        {
            get { return _builtinAccounts; }
            set { _builtinAccounts = value; NotifyPropertyChanged("BuiltInAccountIds"); }
        }

        [DataMember]
        public ObservableCollection<UserContextFilterGroupEntry> DomainGroups
        {
            get { return _DomainGroups; }
            set { _DomainGroups = value; NotifyPropertyChanged("DomainGroups"); }
        }

        [DataMember]
        public ObservableCollection<String> SpecificLocalAccountNames
        {
            get { return _specificLocalAccountNames; }
            set
            {
                _specificLocalAccountNames = value;
                NotifyPropertyChanged("SpecificLocalAccountNames");
            }
        }

        [DataMember]
        public ObservableCollection<String> SpecificLocalGroupNames
        {
            get { return _specificLocalGroupNames; }
            set
            {
                _specificLocalGroupNames = value;
                NotifyPropertyChanged("SpecificLocalGroupNames");
            }
        }

        [DataMember]
        public ObservableCollection<String> SpecificLocalUIDs
        {
            get { return _specificLocalUIDs; }
            set
            {
                _specificLocalUIDs = value;
                NotifyPropertyChanged("SpecificLocalUIDs");
            }
        }

        [DataMember]
        public Boolean IsAllRequired
        {
            get { return _isAllRequired; }
            set { _isAllRequired = value; NotifyPropertyChanged("IsAllRequired"); }
        }

        [DataMember]
        public Boolean IsNegativeMatch
        {
            get { return _isNegativeMatch; }
            set { _isNegativeMatch = value; NotifyPropertyChanged("IsNegativeMatch"); }
        }

        /// <summary>
        /// Code that adds to DomainGroups, SpecificLocalAccountNames, SpecificLocalGroupNames or
        /// SpecificLocalUIDs on a new instance must first assign a collection, because only
        /// BuiltinAccounts exists at this point.
        /// </summary>
        public UserContextUnixFilterContract() : base()
        {
            this.BuiltinAccounts = new ObservableCollection<BuiltinAccount>();
        }

        #region Client Serialization
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteStartElement(XmlConstants.Filter);
            // Both attributes come before the builtinAccounts child, since XmlTextWriter refuses
            // attributes once content has begun; the values are True or False.
            xmlWriter.WriteAttributeString("allReqd", _isAllRequired.ToString());
            xmlWriter.WriteAttributeString("negMatch", _isNegativeMatch.ToString());
            xmlWriter.WriteStartElement(XmlConstants.BuiltinAccounts);
            // A null collection is skipped but its wrapper is still written, so a reader always
            // finds an empty builtinAccounts element at the least.
            if (BuiltinAccounts != null)
            {
                foreach (BuiltinAccount acc in BuiltinAccounts)
                    acc.ToXml(xmlWriter, "acc");
            }
            xmlWriter.WriteEndElement();

            // Names are written as escaped text in acc elements; for example, two names give two
            // acc children in list order.
            xmlWriter.WriteStartElement(XmlConstants.SpecificLocalAccountNames);
            if (SpecificLocalAccountNames != null)
            {
                foreach (String acc in SpecificLocalAccountNames)
                    xmlWriter.WriteElementString("acc", acc);
            }
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(XmlConstants.SpecificLocalGroupNames);
            if (SpecificLocalGroupNames != null)
            {
                foreach (String acc in SpecificLocalGroupNames)
                    xmlWriter.WriteElementString("acc", acc);
            }
            xmlWriter.WriteEndElement();

            // Closes userContextUnixFilter after its three list elements; it pairs with the
            // WriteStartElement for Filter above.
            xmlWriter.WriteEndElement();
        }
        #endregion
    }
}
