/*
 * Principal contract for an account known by relative id and name. ToXml writes both as attributes
 * of a single element.
 */
using System;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.Principals
{
    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Principals/")]
    public class ProvisionedAccount : BaseContract
    {
        private int _rid;
        private string _accountName;

        [System.Runtime.Serialization.DataMember]
        public int RelativeId
        {
            get { return _rid; }
            set
            {
                _rid = value;
                NotifyPropertyChanged("RelativeId");
            }

        }

        [System.Runtime.Serialization.DataMember]
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                NotifyPropertyChanged("AccountName");
            }

        }

        /// <summary>
        /// Example: RelativeId 1003, AccountName "svc&amp;1" and nodeName "acct" give &lt;acct
        /// rid="1003" accountName="svc&amp;amp;1" /&gt;, because the writer escapes attribute text.
        /// </summary>
        public void ToXml(XmlTextWriter xmlWriter, string nodeName)
        {
            xmlWriter.WriteStartElement(nodeName);
            xmlWriter.WriteAttributeString("rid", _rid.ToString());
            xmlWriter.WriteAttributeString("accountName", _accountName);
            xmlWriter.WriteEndElement();
        }
    }
}
