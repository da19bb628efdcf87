/*
 * Event whose payload is an XML document kept as a string. The public EventXml string stays out of
 * the contract; instead, a private EventElement member is serialized under the name EventXml. It
 * parses the string on write and stores the element's outer XML on read, so the payload travels as
 * embedded XML rather than escaped text.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Elderen.Diagnostics;

namespace Elderen.Data.Contracts.Agent.Events
{
    [System.Runtime.Serialization.DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Events/")]
    [Guid("5f0814e6-3630-4f46-9c99-62266f4e1d28")]
    public class XmlEvent : BaseEvent
    {
        private String _eventXml;
        private Guid _targetId;

        [System.Runtime.Serialization.DataMember]
        public Guid TargetId
        {
            get { return _targetId; }
            set
            {
                _targetId = value;
                NotifyPropertyChanged("TargetId");
            }

        }

        [IgnoreDataMember]
        public String EventXml
        {
            get { return _eventXml; }
            set
            {
                _eventXml = value;
                NotifyPropertyChanged("EventXml");
            }

        }

        [System.Runtime.Serialization.DataMember(Name = "EventXml")]
        private XmlElement EventElement
        {
            // Parses on each read with DTDs prohibited and returns only the root element, so an
            // XML declaration or top-level comments are dropped. Any failure, including no text
            // having been set, is logged with the event and target ids and then rethrown
            // unchanged.
            get
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    using (StringReader sr = new StringReader(_eventXml))
                    {
                        XmlReaderSettings rs = new XmlReaderSettings();
                        rs.DtdProcessing = DtdProcessing.Prohibit;
                        using (XmlReader xr = XmlReader.Create(sr, rs))
                        {
                            doc.Load(xr);
                        }
                    }

                    return doc.DocumentElement;
                }
                catch (Exception e)
                {
                    Logger.Exception(e, "Inner Event XML for Event {0} Target {1} is invalid", EventId, TargetId);
                    throw;
                }
            }

            // Stores OuterXml and notifies under the public name EventXml, because that is the
            // property whose value changed.
            set
            {
                _eventXml = value.OuterXml;
                NotifyPropertyChanged("EventXml");
            }
        }
    }
}
