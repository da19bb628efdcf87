/*
 * Describes a process filter that runs a query in a given namespace. The integer settings cover a
 * timeout, the results to use on timeout or failure, and a cache expiry. The query string is
 * stored once but exposed twice. Query is public and ignored by the data contract. QueryHolder is
 * serialized as "Query" through a CDataWrapper. OnGetLegacyClientXml appends every field as an
 * element after the base output.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Runtime.InteropServices;

using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Serialization;
using Elderen.Utils;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Filters
{
    /// <summary>
    /// wmi filter object
    /// </summary>
    [Guid("014f9b44-d7d6-475e-bf0e-9da87bc24ad6")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Filters)]
    public class WmiFilterContract : ProcessContextFilterBaseContract
    {
        #region Data members
        /// <summary>
        /// Integers stored and written as given; nothing here checks their ranges or units.
        /// </summary>
        private Int32 _timeout;
        private String _query;
        private String _namespace;
        private Int32 _timeoutResult;
        private Int32 _failureResult;
        private Int32 _cacheExpiry;

        [DataMember]
        public String Namespace
        {
            get { return _namespace;}
            set { _namespace = value; NotifyPropertyChanged("Namespace"); }
        }

        [IgnoreDataMember]
        public String Query
        {
            get { return _query; }
            set { _query = value; NotifyPropertyChanged("Query"); }
        }

        [DataMember(Name = "Query")]
        internal CDataWrapper QueryHolder
        {
            get { return _query; }
            set { _query = value; NotifyPropertyChanged("Query"); }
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

        [DataMember]
        public Int32 CacheExpiry
        {
            get { return _cacheExpiry; }
            set { _cacheExpiry = value; NotifyPropertyChanged("CacheExpiry"); }
        }

        #endregion

        #region Construction

        public WmiFilterContract():base()
        {
        }

        #endregion

        #region legacy serialization

        private static class XmlConstants
        {
            public const String Namespace = "namespace";
            public const String Query = "query";
            public const String FailureResult = "failureResult";
            public const String TimeoutResult = "timeoutResult";
            public const String Timeout = "timeout";
            public const String Cache = "cacheExpiry";
        }

        /// <summary>
        /// Writes elements in a fixed order: namespace, query, timeout, cacheExpiry, failureResult,
        /// timeoutResult. This order differs from the order of the XmlConstants declarations.
        /// </summary>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteElementString(XmlConstants.Namespace, _namespace);
            // The query is always written, wrapped in CDATA so that characters such as < need no
            // escaping. XmlTextWriter writes an empty CDATA block for a null or empty query, and
            // throws if the query contains "]]>".
            xmlWriter.WriteStartElement(XmlConstants.Query);
            xmlWriter.WriteCData(_query);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteElementString(XmlConstants.Timeout, _timeout.ToString());
            xmlWriter.WriteElementString(XmlConstants.Cache, _cacheExpiry.ToString());
            xmlWriter.WriteElementString(XmlConstants.FailureResult, _failureResult.ToString());
            xmlWriter.WriteElementString(XmlConstants.TimeoutResult, _timeoutResult.ToString());
        }

        #endregion
    }
}
