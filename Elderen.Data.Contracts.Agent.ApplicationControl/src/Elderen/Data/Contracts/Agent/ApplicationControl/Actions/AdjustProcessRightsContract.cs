/*
 * Describes how a process's rights are adjusted: five boolean switches, plus lists of builtin
 * accounts, well-known SID accounts and Windows privilege names. All of these are data contract
 * members. OnGetLegacyClientXml turns them into one adjustProcessRights element. The switches
 * become attributes and the three lists become child elements. Each account serializes itself
 * through its own ToXml. The constructor fills every list with an empty collection, because the
 * XML writer loops over them without null checks.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Xml;

using Elderen.Utils;
using Elderen.Serialization;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.Principals;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("60895317-4852-4597-a316-51f428fac6c1")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class AdjustProcessRightsContract : ApplicationActionContract
    {
        /// <summary>
        /// Collections of account and privilege entries; each setter swaps the whole collection and
        /// raises a change notification under the property name.
        /// </summary>
        private ObservableCollection<BuiltinAccount> _builtinAccounts;
        private ObservableCollection<SidAccount> _wellKnownAccounts;
        private ObservableCollection<String> _windowsPrivileges;

        /// <summary>
        /// Independent flags, each written as a True or False attribute on the adjustProcessRights
        /// element.
        /// </summary>
        private Boolean _isRestrictRights;
        private Boolean _isRestrictedCode;
        private Boolean _isUseUnrestrictedToken;
        private Boolean _isFreezeToken;
        private Boolean _skipMemoryCheck;

        [DataMember]
        public Boolean IsFreezeToken
        {
            get { return _isFreezeToken; }
            set { _isFreezeToken = value; NotifyPropertyChanged("IsFreezeToken"); }
        }

        [DataMember]
        public Boolean IsUseUnrestrictedToken
        {
            get { return _isUseUnrestrictedToken; }
            set { _isUseUnrestrictedToken = value; NotifyPropertyChanged("IsUseUnrestrictedToken"); }
        }

        [DataMember]
        public Boolean IsRestrictRights
        {
            get { return _isRestrictRights; }
            set { _isRestrictRights = value; NotifyPropertyChanged("IsRestrictRights"); }
        }

        [DataMember]
        public Boolean IsRestrictedCode
        {
            get { return _isRestrictedCode; }
            set { _isRestrictedCode = value; NotifyPropertyChanged("IsRestrictedCode"); }
        }

        [DataMember]
        public Boolean SkipMemoryCheck
        {
            get { return _skipMemoryCheck; }
            set { _skipMemoryCheck = value; NotifyPropertyChanged("SkipMemoryCheck"); }
        }

        [DataMember]
        public ObservableCollection<String> WindowsPrivileges
        {
            get { return _windowsPrivileges; }
            set { _windowsPrivileges = value; NotifyPropertyChanged("WindowsPrivileges"); }
        }

        [DataMember]
        public ObservableCollection<BuiltinAccount> BuiltinAccounts
        {
            get { return _builtinAccounts; }
            set { _builtinAccounts = value; NotifyPropertyChanged("BuiltinAccounts"); }
        }

        [DataMember]
        public ObservableCollection<SidAccount> WellKnownAccounts
        {
            get { return _wellKnownAccounts; }
            set { _wellKnownAccounts = value; NotifyPropertyChanged("WellKnownAccounts"); }
        }

        /// <summary>
        /// Names used in the XML. Only some of them are read by the writer below; the element names
        /// adjustProcessRights, wp and priv are written as literals.
        /// </summary>
        private class XmlConstants
        {
            public static string BuiltinAccounts { get { return "builtinAccounts"; } }
            public static string BuiltinAccount { get { return "builtinAccount"; } }
            public static string WellKnownAccounts { get { return "wellKnownAccounts"; } }
            public static string WellKnownAccount { get { return "wellKnownAccount"; } }
            public static string Account { get { return "acc"; } }
            public static string Accounts { get { return "accounts"; } }
            public static string WindowsPrivileges { get { return "windowsPrivileges"; } }
            public static string WindowsPrivilege { get { return "windowsPrivilege"; } }
            public static string Guid { get { return "guid"; } }
            public static string FreezeToken { get { return "freezeToken"; } }
            public static string UseUnrestrictedToken { get { return "useUnrestrictedToken"; } }
            public static string RestrictRights { get { return "restrictRights"; } }
            public static string RestrictedCode { get { return "restrictedCode"; } }
            public static string SkipMemoryCheck { get { return "skipMemoryCheck"; } }
        }

        /// <summary>
        /// Builds, after the base output, one adjustProcessRights element holding three child
        /// containers in order: builtin accounts, well-known accounts, privileges. A null list
        /// makes its foreach throw, so callers must not assign null to any of the three
        /// collections.
        /// </summary>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteStartElement("adjustProcessRights");
            // Attributes must be written before the first child element opens, since an
            // XmlTextWriter can only add them to the still-open start tag. Boolean.ToString yields
            // "True" or "False", so IsRestrictRights true gives restrictRights="True".
            xmlWriter.WriteAttributeString(XmlConstants.RestrictRights, this.IsRestrictRights.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.FreezeToken, this.IsFreezeToken.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.UseUnrestrictedToken, this.IsUseUnrestrictedToken.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.RestrictedCode, this.IsRestrictedCode.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.SkipMemoryCheck, this.SkipMemoryCheck.ToString());
            xmlWriter.WriteStartElement(XmlConstants.BuiltinAccounts);

            // Each BuiltinAccount writes its own XML and is handed "acc" as the element name.
            foreach (BuiltinAccount ba in this.BuiltinAccounts)
                ba.ToXml(xmlWriter, XmlConstants.Account);

            xmlWriter.WriteEndElement();

            // Well-known accounts go into an element named accounts, not wellKnownAccounts, and
            // each one is written as acc, like the builtin accounts.
            xmlWriter.WriteStartElement(XmlConstants.Accounts);

            foreach (SidAccount ba in this.WellKnownAccounts)
                ba.ToXml(xmlWriter, XmlConstants.Account);

            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(XmlConstants.WindowsPrivileges);

            // Each privilege name becomes an empty wp element whose priv attribute holds the name;
            // an empty list leaves an empty windowsPrivileges element.
            foreach (String priv in this.WindowsPrivileges)
            {
                xmlWriter.WriteStartElement("wp");
                xmlWriter.WriteAttributeString("priv", priv);
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();

            // Closes adjustProcessRights; the previous WriteEndElement closed windowsPrivileges.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Gives every list a non-null empty collection, which the XML writer relies on.
        /// </summary>
        public AdjustProcessRightsContract()
        {
            this.BuiltinAccounts = new ObservableCollection<BuiltinAccount>();
            this.WindowsPrivileges = new ObservableCollection<String>();
            this.WellKnownAccounts = new ObservableCollection<SidAccount>();
        }
    }
}
