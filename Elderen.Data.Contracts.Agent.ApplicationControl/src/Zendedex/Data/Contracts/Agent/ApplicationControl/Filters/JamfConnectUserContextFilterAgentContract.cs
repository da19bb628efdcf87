/*
 * Filter contract carrying a collection of group id and name pairs; the legacy XML override only
 * calls the base, so the pairs appear in data contract serialization but not in the legacy XML.
 */
using Elderen.Data.Contracts.Agent.ClientItems;
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Xml;


namespace Zendedex.Data.Contracts.Agent.ApplicationControl.Filters
{
    using Serialization = System.Runtime.Serialization;
    [Serialization.DataContract(Namespace = ApplicationControlFiltersNamespace.Namespace)]
    [Guid("974d55a3-9149-4a0d-96f2-c14f70698ea4")]
    public sealed class JamfConnectUserContextFilterAgentContract : ApplicationFilterBaseContract
    {
        /// <summary>
        /// Auto-property with no lazy creation or notification, so it stays null unless set.
        /// </summary>
        [Serialization.DataMember]
        public ObservableCollection<JamfConnectAgentGroupIdAndName> GroupIdAndNames { get; set; }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
        }
    }
}
