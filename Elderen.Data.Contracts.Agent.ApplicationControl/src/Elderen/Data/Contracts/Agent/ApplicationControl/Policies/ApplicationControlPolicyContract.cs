using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Xml;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Policies
{
    /// <summary>
    /// An application-control rule: the filters that select the processes it applies to and the
    /// actions taken on them, all by client-item id. The service reads it in the legacy XML form.
    /// </summary>
    [DataContract(Namespace = ApplicationControlPoliciesNamespace.Namespace)]
    public class ApplicationControlPolicyContract : BaseClientItemContract, IComClientItemContract
    {
        private List<Guid> _manditoryFilterIds;
        private List<Guid> _negativeFileFilterIds;
        private List<Guid> _positiveFileFilterIds;
        private List<Guid> _applicationActionIds;
        private List<Guid> _childApplicationActionIds;

        // Each list reads as empty rather than null when the server left it out.
        [DataMember]
        public List<Guid> ManditoryFilterIds
        {
            // Reading a list after setting it to null stores and returns a new empty list. That
            // replacement raises no property notification.
            get { return _manditoryFilterIds ?? (_manditoryFilterIds = new List<Guid>()); }
            set { _manditoryFilterIds = value; NotifyPropertyChanged("ManditoryFilterIds"); }
        }

        [DataMember]
        public List<Guid> NegativeFileFilterIds
        {
            get { return _negativeFileFilterIds ?? (_negativeFileFilterIds = new List<Guid>()); }
            set { _negativeFileFilterIds = value; NotifyPropertyChanged("NegativeFileFilterIds"); }
        }

        [DataMember]
        public List<Guid> PositiveFileFilterIds
        {
            get { return _positiveFileFilterIds ?? (_positiveFileFilterIds = new List<Guid>()); }
            set { _positiveFileFilterIds = value; NotifyPropertyChanged("PositiveFileFilterIds"); }
        }

        [DataMember]
        public List<Guid> ApplicationActionIds
        {
            get { return _applicationActionIds ?? (_applicationActionIds = new List<Guid>()); }
            set { _applicationActionIds = value; NotifyPropertyChanged("ApplicationActionIds"); }
        }

        [DataMember]
        public List<Guid> ChildApplicationActionIds
        {
            get { return _childApplicationActionIds ?? (_childApplicationActionIds = new List<Guid>()); }
            set { _childApplicationActionIds = value; NotifyPropertyChanged("ChildApplicationActionIds"); }
        }

        protected override string LegacyClientItemNodeName
        {
            // The legacy element name for this item. Renaming it changes the XML the item
            // produces.
            get { return "applicationPolicy"; }
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            // All five lists are written in this fixed order, each with its own element, so every
            // list is present even when empty. The XML uses "mandatory" while the property is
            // spelled "Manditory".
            WriteIds(xmlWriter, "mandatoryFilters", ManditoryFilterIds);
            WriteIds(xmlWriter, "negativeFileFilters", NegativeFileFilterIds);
            WriteIds(xmlWriter, "positiveFileFilters", PositiveFileFilterIds);
            WriteIds(xmlWriter, "applicationActions", ApplicationActionIds);
            WriteIds(xmlWriter, "childApplicationActions", ChildApplicationActionIds);
        }

        private static void WriteIds(XmlTextWriter xmlWriter, string name, IEnumerable<Guid> ids)
        {
            using (xmlWriter.WriteStartElement2(name))
            {
                // The properties never return null, so there is always a list to enumerate.
                foreach (var id in ids)
                {
                    // Guid.ToString() gives the hyphenated form without braces, unlike the braced
                    // ids the file filter writes.
                    xmlWriter.WriteElementString("itemId", id.ToString());
                }
            }
        }
    }
}
