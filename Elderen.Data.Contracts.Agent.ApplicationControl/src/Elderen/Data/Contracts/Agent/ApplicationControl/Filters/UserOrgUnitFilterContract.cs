/*
 * Holds an organisational-unit string with a compare option, a timeout, result codes for timeout
 * and failure, and two expiry values, and writes them as legacy client XML. Each setter stores its
 * value and raises NotifyPropertyChanged with the property name. OnGetLegacyClientXml writes the
 * base content and then seven plain elements directly into the caller's open element, with no
 * wrapper of its own.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Filters/")]
    [Guid("1c81e27a-d1dc-4555-9acd-b603a21a4444")]
    public class UserOrgUnitFilterContract : ProcessContextFilterBaseContract
    {
        /// <summary>
        /// Some entries are constants and some are static properties; in both cases the literal is
        /// what appears as the element name.
        /// </summary>
        private class XmlConstants
        {
            public const string FailureResult = "failureResult";
            public const string TimeoutResult = "timeoutResult";
            public const string Timeout = "timeout";
            public const string Cache = "cacheExpiry";
            public const string ErrorExpiry = "errorExpiry";
            public static string UserOrgUnit { get { return "orgUnit"; } }
            public static string CompareOption { get { return "compareOption"; } }
        }

        /// <summary>
        /// All integer settings start at 0 and OrgUnit at null, unlike
        /// SecurityRatingFilterContract, whose result codes start at -1; a new instance writes 0
        /// for each number.
        /// </summary>
        private int _compareOption;
        private string _orgUnit;
        private int _timeout;
        private int _timeoutResult;
        private int _failureResult;
        private int _cacheExpiry;
        private int _errorExpiry;

        [DataMember]
        public string OrgUnit
        {
            get { return _orgUnit; }
            set { _orgUnit = value; NotifyPropertyChanged("OrgUnit"); }
        }

        [DataMember]
        public int CompareOption
        {
            get { return _compareOption; }
            set { _compareOption = value; NotifyPropertyChanged("CompareOption"); }
        }

        [DataMember]
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; NotifyPropertyChanged("Timeout"); }
        }

        [DataMember]
        public int TimeoutResult
        {
            get { return _timeoutResult; }
            set { _timeoutResult = value; NotifyPropertyChanged("TimeoutResult"); }
        }

        [DataMember]
        public int FailureResult
        {
            get { return _failureResult; }
            set { _failureResult = value; NotifyPropertyChanged("FailureResult"); }
        }

        [DataMember]
        public int CacheExpiry
        {
            get { return _cacheExpiry; }
            set { _cacheExpiry = value; NotifyPropertyChanged("CacheExpiry"); }
        }

        [DataMember]
        public int ErrorExpiry
        {
            get { return _errorExpiry; }
            set { _errorExpiry = value; NotifyPropertyChanged("ErrorExpiry"); }
        }

        #region Client Serialization
        /// <summary>
        /// Initializes a new instance of the <see cref="UserOrgUnitFilterContract"/> class.
        /// </summary>
        public UserOrgUnitFilterContract()
            : base()
        {
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            // WriteElementString writes only the tags when the value is null or empty, so an unset
            // OrgUnit becomes an empty orgUnit element and does not throw.
            xmlWriter.WriteElementString(XmlConstants.UserOrgUnit, _orgUnit);
            // The numbers go out in the order compare option, timeout, cache expiry, error expiry,
            // failure result, timeout result; this order does not follow the order in which the
            // properties are declared.
            xmlWriter.WriteElementString(XmlConstants.CompareOption, CompareOption.ToString());
            xmlWriter.WriteElementString(XmlConstants.Timeout, _timeout.ToString());
            // Cache holds the name cacheExpiry, so the CacheExpiry value is written under that
            // element.
            xmlWriter.WriteElementString(XmlConstants.Cache, _cacheExpiry.ToString());
            xmlWriter.WriteElementString(XmlConstants.ErrorExpiry, _errorExpiry.ToString());
            xmlWriter.WriteElementString(XmlConstants.FailureResult, _failureResult.ToString());
            xmlWriter.WriteElementString(XmlConstants.TimeoutResult, _timeoutResult.ToString());
        }
        #endregion
    }
}
