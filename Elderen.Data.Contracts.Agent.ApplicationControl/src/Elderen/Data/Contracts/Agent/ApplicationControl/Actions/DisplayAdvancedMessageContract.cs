/*
 * Data contract for a message action built on ApplicationActionBaseContract. It holds a numeric
 * message type, a title, the message text, an optional approval type and two offline approval
 * flags. Each setter stores the value and then calls NotifyPropertyChanged with the property name.
 * Its legacy XML override is empty, so this class writes none of these properties to the legacy
 * client XML itself.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid( "13C7AFCB-E96E-475C-A8F0-E9988F6668B1" )]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    public class DisplayAdvancedMessageContract : ApplicationActionBaseContract
    {
        private int _messageType;
        [DataMember]
        public int MessageType
        {
            get { return _messageType; }
            set { _messageType = value; NotifyPropertyChanged( "MessageType" ); }
        }

        private string _title;
        [DataMember]
        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged( "Title" ); }
        }

        private string _message;
        [DataMember]
        public string Message
        {
            get { return _message; }
            set { _message = value; NotifyPropertyChanged( "Message" ); }
        }

        /// <summary>
        /// Nullable, so a message can carry no approval type. With the default DataMember settings,
        /// a null value is still written to the contract as a nil element.
        /// </summary>
        private Guid? _approvalTypeId;
        [DataMember]
        public Guid? ApprovalTypeId
        {
            get { return _approvalTypeId; }
            set { _approvalTypeId = value; NotifyPropertyChanged( "ApprovalTypeId" ); }
        }

        private bool _offlineApprovalAlwaysAllowed;
        [DataMember]
        public bool OfflineApprovalAlwaysAllowed
        {
            get { return _offlineApprovalAlwaysAllowed; }
            set { _offlineApprovalAlwaysAllowed = value; NotifyPropertyChanged( "OfflineApprovalAlwaysAllowed" ); }
        }

        private bool _offlineApprovalFallbackAllowed;
        [DataMember]
        public bool OfflineApprovalFallbackAllowed
        {
            get { return _offlineApprovalFallbackAllowed; }
            set { _offlineApprovalFallbackAllowed = value; NotifyPropertyChanged( "OfflineApprovalFallbackAllowed" ); }
        }

        /// <summary>
        /// Overrides the base writer without calling it and without writing anything.
        /// </summary>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
        }
    }
}
