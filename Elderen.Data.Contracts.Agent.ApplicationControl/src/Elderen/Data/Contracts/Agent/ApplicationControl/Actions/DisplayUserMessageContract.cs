/*
 * Message action that carries a title, text, timeout and icon number through the data contract,
 * and also writes them for the legacy client as a single message element.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("76d7d65a-3096-416a-b7e8-69b342ae9c90")]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    public class DisplayUserMessageContract : ApplicationActionBaseContract
    {
        /// <summary>
        /// The defaults are set through the properties, so NotifyPropertyChanged already fires for
        /// Timeout and IconType during construction.
        /// </summary>
        public DisplayUserMessageContract()
        {
            Timeout = 3;
            IconType = 1;
        }

        private string _message;
        [DataMember]
        public string Message
        {
            get { return _message; }
            set { _message = value; NotifyPropertyChanged( "Message" );}
        }

        private string _title;
        [DataMember]
        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged( "Title" );}
        }

        private int _timeout;
        [DataMember]
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; NotifyPropertyChanged( "Timeout" ); }
        }

        private int _iconType;
        [DataMember]
        public int IconType
        {
            get { return _iconType; }
            set { _iconType = value; NotifyPropertyChanged( "IconType" );}
        }

        /// <summary>
        /// Serialize to XML for the client
        /// </summary>
        /// <param name="xmlWriter"></param>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            // No base call comes before this, so the output is only this element. For example,
            // Title "Hi", Timeout 3 and IconType 1 give <message title="Hi" timeout="3" icon="1">
            // with the text inside.
            xmlWriter.WriteStartElement("message");

            xmlWriter.WriteAttributeString("title", _title);
            xmlWriter.WriteAttributeString("timeout", _timeout.ToString());
            xmlWriter.WriteAttributeString("icon", _iconType.ToString());

            // CDATA keeps the text unescaped. A null message gives an empty CDATA block, and text
            // that contains the CDATA end sequence makes the writer throw.
            xmlWriter.WriteCData(_message);

            xmlWriter.WriteEndElement();
        }

    }
}
