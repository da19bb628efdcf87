/*
 * Holds a WeekTimeSpan and writes it into legacy client XML after the base content by handing off
 * to that object's ToXml with the element name timeSpec. The constructor creates a WeekTimeSpan,
 * so every new instance starts with one to write.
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
    [Guid("3ecffafd-f024-4e9d-89e3-4cd1219b5e39")]
    public class TimeOfDayFilterContract : ProcessContextFilterBaseContract
    {
        private class XmlConstants
        {
            public static string TimeSpec { get { return "timeSpec"; } }
        }

        WeekTimeSpan _weekTimeSpan;

        [DataMember]
        public WeekTimeSpan WeekTimeSpan
        {
            get { return _weekTimeSpan; }
            set 
            { 
                _weekTimeSpan = value; 
                NotifyPropertyChanged("WeekTimeSpan"); 
            }
        }

        public TimeOfDayFilterContract() 
        {
            WeekTimeSpan = new WeekTimeSpan();
        }

        #region Client Serialization
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            // Reads the backing field rather than the property; the WeekTimeSpan object decides
            // the layout inside the timeSpec element.
            _weekTimeSpan.ToXml(xmlWriter, XmlConstants.TimeSpec);
        }
        #endregion
    }
}
