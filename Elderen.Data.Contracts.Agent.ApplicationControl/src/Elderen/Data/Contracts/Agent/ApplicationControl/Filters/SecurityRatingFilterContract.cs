/*
 * Holds a security rating system GUID, a rating level, a timeout and two integer result codes for
 * timeout and failure, and writes them as legacy client XML. Each setter stores its field and
 * raises NotifyPropertyChanged. OnGetLegacyClientXml writes the base content and then five plain
 * elements directly into the caller's open element, with no wrapper of its own.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Filters/")]
    [Guid("a59a2bb7-7c6b-48dd-85fa-f7a2eb9e4d5a")]
    public class SecurityRatingFilterContract : ProcessContextFilterBaseContract
    {
        static class XmlConstants
        {
            public const string SecurityRatingSystemId = "securityRatingSystem";
            public const string RatingLevel = "ratingLevel";
            public const string FailureResult = "failureResult";
            public const string TimeoutResult = "timeoutResult";
            public const string Timeout = "timeout";
            public const string Cache = "cacheExpiry";
        }

        Guid _securityRatingSystemId;
        Int32 _ratingLevel;
        private Int32 _timeout;
        /// <summary>
        /// Both result codes start at -1 through their field initializers, while the GUID, rating
        /// level and timeout start at their type defaults; a freshly constructed instance therefore
        /// writes -1 for failureResult and for timeoutResult.
        /// </summary>
        private Int32 _timeoutResult = -1;
        private Int32 _failureResult = -1;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SecurityRatingFilterContract"/> class.
        /// </summary>
        public SecurityRatingFilterContract()
            : base()
        {
        }

        [DataMember]
        public Guid SecurityRatingSystemId
        {
            get { return _securityRatingSystemId; }
            set { _securityRatingSystemId = value; NotifyPropertyChanged("SecurityRatingSystemId"); }
        }

        [DataMember]
        public Int32 RatingLevel
        {
            get { return _ratingLevel; }
            set { _ratingLevel = value; NotifyPropertyChanged("RatingLevel"); }
        }

        [DataMember]
        public Int32 Timeout
        {
            get { return _timeout; }
            set { _timeout = value; NotifyPropertyChanged("Timeout"); }
        }

        [DataMember]
        public Int32 TimeoutResult
        {
            get { return _timeoutResult; }
            set { _timeoutResult = value; NotifyPropertyChanged("TimeoutResult"); }
        }

        [DataMember]
        public Int32 FailureResult
        {
            get { return _failureResult; }
            set { _failureResult = value; NotifyPropertyChanged("FailureResult"); }
        }

        #region Client Serialilzation
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            // The system id is written in braces format. The element order is system id, rating
            // level, timeout, failure result, then timeout result, which is not the order in which
            // the properties are declared.
            xmlWriter.WriteElementString(XmlConstants.SecurityRatingSystemId, _securityRatingSystemId.ToString("B"));
            xmlWriter.WriteElementString(XmlConstants.RatingLevel, _ratingLevel.ToString());
            // The private fields are read directly here, so the output matches the property values
            // exactly.
            xmlWriter.WriteElementString(XmlConstants.Timeout, _timeout.ToString());
            xmlWriter.WriteElementString(XmlConstants.FailureResult, _failureResult.ToString());
            xmlWriter.WriteElementString(XmlConstants.TimeoutResult, _timeoutResult.ToString());
        }
        #endregion
    }
}
