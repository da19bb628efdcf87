/*
 * Extends ExecuteApplicationContract with a XAML string, two offline-approval flags, a logon
 * requirement and a user group SID. The XAML is exposed twice. Xaml is the public property that
 * the data contract ignores. XamlHolder shares the same field and is the member actually
 * serialized under the name "Xaml", as a CDataWrapper. OnGetLegacyClientXml appends these values
 * after the base output. It skips the empty strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;

using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Serialization;
using Elderen.Utils;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("9d0f354d-b3bb-4bbb-8b6f-3900d51f7171")]
    [DataContract(Namespace = DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class CustomXamlExecutionActionContract : ExecuteApplicationContract
    {
        /// <summary>
        /// Shared by Xaml and XamlHolder, so a value set through either is seen by both.
        /// </summary>
        private String _xaml;
        private Boolean _offlineApprovalFallbackEnabled;
        private Boolean _offlineApprovalAlwaysEnabled;
        private Boolean _requireLogon;
        private String _userGroupSid;

        private static class XmlConstants
        {
            public static String Xaml { get { return "xaml"; } }
            public static String OfflineApprovalFallbackEnabled { get { return "offlineApprovalFallbackEnabled"; } }
            public static String OfflineApprovalAlwaysEnabled { get { return "offlineApprovalAlwaysEnabled"; } }
            public static String RequireLogon { get { return "requireLogon"; } }
            public static String UserGroupSid {get{return "userGroupSid";}}
        }

        [IgnoreDataMember]
        public String Xaml
        {
            get { return _xaml; }
            set { _xaml = value; NotifyPropertyChanged("Xaml"); }
        }

        /// <summary>
        /// Serialized in place of Xaml under the same name, with EmitDefaultValue false, so the
        /// member is left out when its value is the default. The string-to-CDataWrapper assignments
        /// rely on conversions defined by CDataWrapper. Its setter raises no change notification,
        /// unlike Xaml's.
        /// </summary>
        [DataContractAdapterIgnore]
        [DataMember(Name = "Xaml", IsRequired = false, EmitDefaultValue = false)]
        protected internal CDataWrapper XamlHolder
        {
            get { return _xaml; }
            set { _xaml = value; }
        }

        [DataMember(IsRequired = false)]
        public Boolean OfflineApprovalFallbackAllowed
        {
            get { return _offlineApprovalFallbackEnabled; }
            set { _offlineApprovalFallbackEnabled = value; NotifyPropertyChanged("OfflineApprovalFallbackAllowed"); }
        }

        [DataMember(IsRequired = false)]
        public Boolean OfflineApprovalAlwaysAllowed
        {
            get { return _offlineApprovalAlwaysEnabled; }
            set { _offlineApprovalAlwaysEnabled = value; NotifyPropertyChanged("OfflineApprovalAlwaysAllowed"); }
        }

        [DataMember]
        public Boolean RequireLogon
        {
            get { return _requireLogon; }
            set { _requireLogon = value; NotifyPropertyChanged("RequireLogon"); }
        }

        [DataMember]
        public String UserGroupSid
        {
            get { return this._userGroupSid; }
            set { this._userGroupSid = value; NotifyPropertyChanged("UserGroupSid"); }
        }


        /// <summary>
        /// Adds elements after the base output: an optional xaml block, then three boolean elements
        /// that are always written as "True" or "False", then an optional userGroupSid.
        /// </summary>
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            // A null or empty XAML writes no xaml element at all. XAML containing "]]>" makes
            // WriteCData throw.
            if (!String.IsNullOrEmpty(Xaml))
            {
                xmlWriter.WriteStartElement(XmlConstants.Xaml);
                xmlWriter.WriteCData(Xaml);
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteElementString(XmlConstants.OfflineApprovalFallbackEnabled, _offlineApprovalFallbackEnabled.ToString());
            xmlWriter.WriteElementString(XmlConstants.OfflineApprovalAlwaysEnabled, _offlineApprovalAlwaysEnabled.ToString());
            xmlWriter.WriteElementString(XmlConstants.RequireLogon, _requireLogon.ToString());

            // Written only when non-empty, so readers must treat a missing element as no group
            // SID.
            if (!String.IsNullOrEmpty(_userGroupSid))
                xmlWriter.WriteElementString(XmlConstants.UserGroupSid, _userGroupSid);
        }
    }
}
