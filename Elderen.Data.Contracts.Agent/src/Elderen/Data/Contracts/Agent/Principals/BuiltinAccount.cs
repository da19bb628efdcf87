/*
 * Principal contract for a built-in account, identified by its relative id and three scope flags.
 * ToXml writes these as attributes of a single element. Setters raise change notification through
 * the inherited NotifyPropertyChanged.
 */
using System;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.Principals
{
    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Principals/")]
    public class BuiltinAccount : BaseContract
    {
        private int _rid;
        private bool _isGroup;
        private bool _isLocal;
        private bool _isDomain;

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

        /// <summary>
        /// IsGroup, IsLocal and IsDomain are stored independently, and nothing here prevents
        /// IsLocal and IsDomain from both being true.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool IsGroup
        {
            get { return _isGroup; }
            set
            {
                _isGroup = value;
                NotifyPropertyChanged("IsGroup");
            }

        }

        [System.Runtime.Serialization.DataMember]
        public bool IsLocal
        {
            get { return _isLocal; }
            set
            {
                _isLocal = value;
                NotifyPropertyChanged("IsLocal");
            }

        }

        [System.Runtime.Serialization.DataMember]
        public bool IsDomain
        {
            get { return _isDomain; }
            set
            {
                _isDomain = value;
                NotifyPropertyChanged("IsDomain");
            }

        }

        /// <summary>
        /// Example: RelativeId 12, IsGroup true, IsLocal true, IsDomain false and nodeName "acct"
        /// give &lt;acct rid="12" isGroup="True" isLocal="True" isDomain="False" /&gt;. The rid
        /// comes from the field and the flags through their getters, which return the same values.
        /// </summary>
        public void ToXml(XmlTextWriter xmlWriter, string nodeName)
        {
            xmlWriter.WriteStartElement(nodeName);
            xmlWriter.WriteAttributeString("rid", _rid.ToString());
            xmlWriter.WriteAttributeString("isGroup", IsGroup.ToString());
            xmlWriter.WriteAttributeString("isLocal", IsLocal.ToString());
            xmlWriter.WriteAttributeString("isDomain", IsDomain.ToString());
            xmlWriter.WriteEndElement();
        }
    }
}
