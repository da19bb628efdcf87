/*
 * Holds user-context criteria, namely builtin accounts, two lists of SID accounts, lists of local
 * account and group names, and flags named all-required, negative match and check enabled, and
 * writes them as legacy client XML. The constructor creates the builtin, accounts and
 * user-accounts collections, while the two name lists stay null until assigned; serialization
 * null-checks all five. OnGetLegacyClientXml writes the base content and then one
 * userContextFilter element with three flag attributes and five child list elements. The file also
 * defines UserContextFilterGroupEntry, the element type of DomainGroups in the Unix filter.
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
    [Guid("a4045c30-6382-430b-a77c-12abcb408133")]
    public class UserContextFilterContract : ProcessContextFilterBaseContract
    {
        /// <summary>
        /// List element names; the child name acc and the attribute names allReqd, negMatch and
        /// checkEnabled are written as literals in OnGetLegacyClientXml rather than taken from
        /// here.
        /// </summary>
        static class XmlConstants
        {
            public const string BuiltinAccounts = "builtinAccounts";
            public const string WellKnownAccounts = "wellKnownAccounts";
            public const string BuiltinAccount = "builtinAccount";
            public const string Filter = "userContextFilter";
            public const string Accounts = "accounts";
            public const string UserAccounts = "userAccounts";
            public const string SpecificLocalAccountNames = "specificLocalAccountNames";
            public const string SpecificLocalGroupNames = "specificLocalGroupNames";
        }

        bool _isNegativeMatch;
        bool _isAllRequired;
        Boolean _bCheckEnabled;
        ObservableCollection<BuiltinAccount> _builtinAccounts;
        ObservableCollection<SidAccount> _accounts;
        ObservableCollection<SidAccount> _userAccounts;
        private ObservableCollection<string> _specificLocalAccountNames;
        private ObservableCollection<string> _specificLocalGroupNames;

        [DataMember]
        public ObservableCollection<BuiltinAccount> BuiltinAccounts
        {
            get { return _builtinAccounts; }
            set { _builtinAccounts = value; NotifyPropertyChanged("BuiltInAccountIds"); }
        }

        [DataMember]
        public ObservableCollection<SidAccount> Accounts
        {
            get { return _accounts; }
            set { _accounts = value; NotifyPropertyChanged("Accounts"); }
        }

        [DataMember]
        public ObservableCollection<SidAccount> UserAccounts
        {
            get { return _userAccounts; }
            set { _userAccounts = value; NotifyPropertyChanged("UserAccounts"); }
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
        /// IsRequired = false lets a payload leave this member out without failing deserialization,
        /// in which case the flag stays at false.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Boolean IsCheckEnabled
        {
            get { return _bCheckEnabled; }
            set { _bCheckEnabled = value; NotifyPropertyChanged("IsCheckEnabled"); }
        }

        /// <summary>
        /// Only the three account collections are created; SpecificLocalAccountNames and
        /// SpecificLocalGroupNames must be assigned before anything is added to them.
        /// </summary>
        public UserContextFilterContract() : base()
        {
            this.BuiltinAccounts = new ObservableCollection<BuiltinAccount>();
            this.Accounts = new ObservableCollection<SidAccount>();
            this.UserAccounts = new ObservableCollection<SidAccount>();
        }

        #region Client Serialization
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteStartElement(XmlConstants.Filter);
            // The attributes must come before any child element, because XmlTextWriter throws if
            // an attribute is written after element content has started; keep these three lines
            // ahead of the lists. The values are True or False.
            xmlWriter.WriteAttributeString("allReqd", _isAllRequired.ToString());
            xmlWriter.WriteAttributeString("negMatch", _isNegativeMatch.ToString());
            xmlWriter.WriteAttributeString("checkEnabled", _bCheckEnabled.ToString());
            
            xmlWriter.WriteStartElement(XmlConstants.BuiltinAccounts);
            // Every wrapper is written even when its collection is null or empty, so the output
            // always has all five list elements; for example, a null SpecificLocalGroupNames still
            // yields an empty specificLocalGroupNames element.
            if (BuiltinAccounts != null)
            {
                // Each account writes itself through its own ToXml under the element name acc, so
                // the content of each acc element is set by the account type.
                foreach (BuiltinAccount acc in BuiltinAccounts)
                    acc.ToXml(xmlWriter, "acc");
            }
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(XmlConstants.Accounts);
            if (Accounts != null)
            {
                foreach (SidAccount acc in Accounts)
                    acc.ToXml(xmlWriter, "acc");
            }
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(XmlConstants.UserAccounts);
            if (UserAccounts != null)
            {
                foreach (SidAccount acc in UserAccounts)
                    acc.ToXml(xmlWriter, "acc");
            }
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(XmlConstants.SpecificLocalAccountNames);
                         if (SpecificLocalAccountNames != null)
                         {
                             // Names go out as text inside acc elements in list order;
                             // WriteElementString escapes characters such as ampersands, and a
                             // null or empty name gives an empty acc element.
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

            // Closes userContextFilter; it pairs with the WriteStartElement for Filter above and
            // must come after all five lists are closed.
            xmlWriter.WriteEndElement();
        }
        #endregion
    }

    /// <summary>
    /// Record of one domain group entry. Only the four members marked DataMember are part of the
    /// data contract, so ResourceId is left out when DataContractSerializer writes or reads an
    /// entry.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Filters/")]
    public sealed class UserContextFilterGroupEntry
    {
        public Guid ResourceId { get; set; }
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string Sid { get; set; }
        [DataMember]
        public string DomainDnsName { get; set; }
        [DataMember]
        public string DomainNetbiosName { get; set; }
    }
}
