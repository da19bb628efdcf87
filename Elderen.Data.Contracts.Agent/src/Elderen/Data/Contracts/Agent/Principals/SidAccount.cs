/*
 * Principal contract identified by a Windows security identifier. The SecurityIdentifier itself is
 * not a data member; the private SidString member carries its string form, so serialization writes
 * and reads text.
 */
using System;
using System.Security.Principal;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.Principals
{
    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Principals/")]
    public class SidAccount : BaseContract
    {
        private SecurityIdentifier _sid;

        public SecurityIdentifier Sid
        {
            get { return _sid; }
            set
            {
                _sid = value;
                NotifyPropertyChanged("Sid");
            }
        }

        /// <summary>
        /// The setter parses with SecurityIdentifier(string), which throws for text not in SID
        /// form, and notifies as "Sid" because the public value changed. Reading this member, like
        /// calling ToXml, requires Sid to be set. For example, "S-1-5-21-1-2-3-1001" round-trips
        /// unchanged.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private string SidString
        {
            set
            {
                _sid = new SecurityIdentifier(value);
                NotifyPropertyChanged("Sid");
            }
            get
            {
                return _sid.ToString();
            }

        }

        public void ToXml(XmlTextWriter xmlWriter, string nodeName)
        {
            xmlWriter.WriteStartElement(nodeName);
            xmlWriter.WriteAttributeString("sid", _sid.ToString());
            xmlWriter.WriteEndElement();
        }
    }
}
