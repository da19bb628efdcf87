using System;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.Properties
{
    /// <summary>
    /// The hours of a week a rule applies in: one bit for each of the 168 hours, counted from
    /// Sunday 00:00 local time, the lowest bit of each byte first (the layout of logon hours).
    /// A new span has no hour set.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Properties/")]
    [Serializable]
    public class WeekTimeSpan
    {
        private byte[] _hours = new byte[21];

        [DataMember]
        public byte[] Hours
        {
            get { return _hours; }
            set { _hours = value; }
        }

        /// <summary>
        /// Writes the span for the legacy client XML as one element whose hours attribute holds
        /// the 21 bytes in hex.
        /// </summary>
        public void ToXml(XmlWriter xmlWriter, string elementName)
        {
            xmlWriter.WriteStartElement(elementName);
            xmlWriter.WriteAttributeString("hours", BitConverter.ToString(_hours ?? new byte[21]).Replace("-", string.Empty));
            xmlWriter.WriteEndElement();
        }
    }
}
