/*
 * Carries an effective user id and group id as data contract members. Its OnGetLegacyClientXml
 * adds nothing to what the base writes, so these two values do not appear in the legacy XML.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Xml;

using Elderen.Utils;
using Elderen.Serialization;
using Elderen.Data.Contracts.Agent;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("B90637A1-70D5-47C8-8B6F-45D816DC0B15")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class AdjustEffectiveProcessRightsContract : ApplicationActionContract
    {
        private Int32 _euid;
        private Int32 _egid;

        [DataMember]
        public Int32 EUID
        {
            get { return _euid; }
            set { _euid = value; NotifyPropertyChanged("EUID"); }
        }

        [DataMember]
        public Int32 EGID
        {
            get { return _egid; }
            set { _egid = value; NotifyPropertyChanged("EGID"); }
        }

        /// <summary>
        /// Delegates entirely to the base writer; EUID and EGID are not written here.
        /// </summary>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
        }

    }
}
