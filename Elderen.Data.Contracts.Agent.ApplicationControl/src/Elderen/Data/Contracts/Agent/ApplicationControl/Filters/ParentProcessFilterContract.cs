/*
 * Holds three lists of filter GUIDs, named mandatory, include and exclude, as data-contract
 * members and writes them out as legacy client XML. Each list setter replaces the whole collection
 * and raises NotifyPropertyChanged. OnGetLegacyClientXml walks the lists in the order include,
 * mandatory, exclude, and emits one wrapper element per list and one child element per GUID. No
 * constructor creates the lists, so each stays null until it is assigned.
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
    [Guid("0368d44c-6cf5-4b89-a5e0-194633caedd1")]
    public class ParentProcessFilterContract : ProcessContextFilterBaseContract
    {
        /// <summary>
        /// Element and attribute names for the legacy XML; each property returns a fixed literal,
        /// so changing a literal here changes the XML every instance writes, including the
        /// manditory spelling as it stands.
        /// </summary>
        private class XmlConstants
        {
            public static string FilterGuid { get { return "guid"; } }
            public static string ManditoryFilters { get { return "manditoryFilters"; } }
            public static string ManditoryFilter { get { return "manditoryFilter"; } }
            public static string IncludeFilters { get { return "includeFilters"; } }
            public static string IncludeFilter { get { return "includeFilter"; } }
            public static string ExcludeFilters { get { return "excludeFilters"; } }
            public static string ExcludeFilter { get { return "excludeFilter"; } }
        }

        private ObservableCollection<System.Guid> _manditoryFilters;
        private ObservableCollection<System.Guid> _includeFilter;
        private ObservableCollection<System.Guid> _excludeFilters;

        [DataMember]
        public ObservableCollection<System.Guid> ManditoryFilterIds
        {
            get { return _manditoryFilters; }
            set { _manditoryFilters = value; NotifyPropertyChanged("ManditoryFilters"); }
        }

        [DataMember]
        public ObservableCollection<System.Guid> IncludeFilterIds
        {
            get { return _includeFilter; }
            set { _includeFilter = value; NotifyPropertyChanged("IncludeFilters"); }
        }

        [DataMember]
        public ObservableCollection<System.Guid> ExcludeFilterIds
        {
            get { return _excludeFilters; }
            set { _excludeFilters = value; NotifyPropertyChanged("ExcludeFilters"); }
        }

        /// <summary>
        /// Writes three sibling wrapper elements into whatever element the caller has open. For
        /// example, one GUID in IncludeFilterIds with the other two lists null gives an
        /// includeFilters element with one includeFilter child, followed by empty manditoryFilters
        /// and excludeFilters elements.
        /// </summary>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(XmlConstants.IncludeFilters);
            // No collection is created in a constructor here, so a list that is not set is
            // written as an empty wrapper element.
            foreach (Guid gID in IncludeFilterIds ?? new ObservableCollection<Guid>())
            {
                xmlWriter.WriteStartElement(XmlConstants.IncludeFilter);
                // The "b" format writes the GUID as hyphenated hex digits enclosed in braces, the
                // same form the other two loops use.
                xmlWriter.WriteAttributeString(XmlConstants.FilterGuid, gID.ToString("b"));
                xmlWriter.WriteEndElement();
            }
            // Closes includeFilters; each wrapper has to be closed before the next one starts, or
            // the next list would be nested inside it.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(XmlConstants.ManditoryFilters);
            foreach (Guid gID in ManditoryFilterIds ?? new ObservableCollection<Guid>())
            {
                xmlWriter.WriteStartElement(XmlConstants.ManditoryFilter);
                xmlWriter.WriteAttributeString(XmlConstants.FilterGuid, gID.ToString("b"));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(XmlConstants.ExcludeFilters);
            foreach (Guid gID in ExcludeFilterIds ?? new ObservableCollection<Guid>())
            {
                xmlWriter.WriteStartElement(XmlConstants.ExcludeFilter);
                xmlWriter.WriteAttributeString(XmlConstants.FilterGuid, gID.ToString("b"));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
    }
}
