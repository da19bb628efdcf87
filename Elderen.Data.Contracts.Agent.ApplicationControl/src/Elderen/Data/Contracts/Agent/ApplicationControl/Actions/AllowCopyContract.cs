/*
 * Carries a single path string as a data contract member. Its OnGetLegacyClientXml writes only
 * what the base writes, so the path does not appear in the legacy XML.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;

using Elderen.Utils;
using Elderen.Serialization;
using Elderen.Data.Contracts.Agent;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("0366E7F8-2B0E-4781-9F63-F02ED85F7857")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class AllowCopyContract : ApplicationActionContract
    {
        private String _path;

        [DataMember]
        public String Path
        {
            get { return _path; }
            set { _path = value; NotifyPropertyChanged("Path"); }
        }

        /// <summary>
        /// Delegates entirely to the base writer; Path is not written here.
        /// </summary>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
        }

    }
}
