/*
 * Carries four flags for process contexts, namely system, services, interactive users and
 * non-interactive users, and writes them as legacy client XML. Each setter stores its flag and
 * raises NotifyPropertyChanged with the property's own name. OnGetLegacyClientXml lets the base
 * class write its part first and then appends one processContextFilter element whose four
 * attributes hold the flags.
 */
using Elderen.Data.Contracts.Agent.Properties;
using Elderen.Data.Contracts.Agent.ClientItems;
using System;
using System.Xml;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Filters/")]
    [Guid("a4671206-045c-4b9a-8dd7-b6462fafb5b9")]
    public class ProcessContextFilterContract : ProcessContextFilterBaseContract
    {
        /// <summary>
        /// Fixed element and attribute names for the legacy XML; changing a literal here changes
        /// the XML written for every instance.
        /// </summary>
        private class XmlConstants
        {
            public static string ProcessContextFilter { get { return "processContextFilter"; } }
            public static string System { get { return "system"; } }
            public static string Services { get { return "services"; } }
            public static string Interactive { get { return "interactive"; } }
            public static string NonInteractive { get { return "noninteractive"; } }
        }

        /// <summary>
        /// All four flags start false, so a new instance writes False for each of the four
        /// attributes.
        /// </summary>
        private bool _includeSystem;
        private bool _includeServices;
        private bool _includeInteractiveUsers;
        private bool _includeNonInteractiveUsers;

        [DataMember]
        public bool IncludeNonInteractiveUsers
        {
            get { return _includeNonInteractiveUsers; }
            set { _includeNonInteractiveUsers = value; NotifyPropertyChanged("IncludeNonInteractiveUsers"); }
        }

        [DataMember]
        public bool IncludeInteractiveUsers
        {
            get { return _includeInteractiveUsers; }
            set { _includeInteractiveUsers = value; NotifyPropertyChanged("IncludeInteractiveUsers"); }
        }

        [DataMember]
        public bool IncludeServices
        {
            get { return _includeServices; }
            set { _includeServices = value; NotifyPropertyChanged("IncludeServices"); }
        }

        [DataMember]
        public bool IncludeSystem
        {
            get { return _includeSystem; }
            set { _includeSystem = value; NotifyPropertyChanged("IncludeSystem"); }
        }

        #region Client Serialization
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            // Whatever the base class writes comes first, so it appears as earlier siblings of
            // processContextFilter inside the caller's open element.
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteStartElement(XmlConstants.ProcessContextFilter);
            // bool.ToString gives True or False with a capital first letter, so the attribute
            // values are those exact words rather than lower-case XML Schema booleans.
            xmlWriter.WriteAttributeString(XmlConstants.System, IncludeSystem.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.Services, IncludeServices.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.Interactive, IncludeInteractiveUsers.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.NonInteractive, IncludeNonInteractiveUsers.ToString());
            xmlWriter.WriteEndElement();
        }
        #endregion
    }
}
