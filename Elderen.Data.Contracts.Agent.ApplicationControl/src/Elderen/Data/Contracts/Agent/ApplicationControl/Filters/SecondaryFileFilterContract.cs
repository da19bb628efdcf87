/*
 * Holds a list of filter GUIDs and writes it to legacy client XML after the base class content, as
 * a filters element with one filter child per GUID carrying a braces-format guid attribute. The
 * constructor supplies an empty list, so a new instance serializes to an empty filters element.
 */
using Elderen.Data.Contracts.Agent.Properties;
using Elderen.Data.Contracts.Agent.ClientItems;
using System;
using System.Xml;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Filters/")]
    [Guid("a96149ec-b435-411c-a1e9-08d3794461e7")]
    public class SecondaryFileFilterContract : ProcessContextFilterBaseContract
    {
        private class XmlConstants
        {
            public static string Filters { get { return "filters"; } }
            public static string Filter { get { return "filter"; } }
            public static string Guid { get { return "guid"; } }
        }

        private ObservableCollection<System.Guid> _filters;

        [DataMember]
        public ObservableCollection<System.Guid> FilterIds
        {
            get { return _filters; }
            set { _filters = value; NotifyPropertyChanged("Filters"); }
        }

        public SecondaryFileFilterContract() 
        {
            this.FilterIds = new ObservableCollection<System.Guid>();
        }

        #region Client Serialization
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            xmlWriter.WriteStartElement(XmlConstants.Filters);
            // FilterIds must be non-null here because there is no null check; the constructor's
            // empty collection covers new instances, but if null is assigned to FilterIds this
            // foreach throws NullReferenceException.
            foreach (System.Guid id in FilterIds)
            {
                xmlWriter.WriteStartElement(XmlConstants.Filter);
                // Each GUID becomes hyphenated hex in braces, in the same order as the collection.
                xmlWriter.WriteAttributeString(XmlConstants.Guid, id.ToString("b"));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
        #endregion
    }
}
