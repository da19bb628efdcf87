/*
 * Defines a serializable approval request record carrying identifiers, requestor, timestamps,
 * metadata, expiry and a status, exchanged as a WCF data contract. Every property setter stores
 * its value in a private field and then calls NotifyPropertyChanged with the property's own name,
 * so UI bindings or other listeners see each change. Members the receiver does not recognise are
 * kept through IExtensibleDataObject so they survive a read-and-write round trip.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Elderen.Parameters;

namespace Elderen.Data.Contracts.Agent.Approval
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Approval/")]
    [Serializable]
    public class ApprovalRequest : INotifyPropertyChanged, IExtensibleDataObject
    {
        #region Fields

        private Guid _approvalRequestId;
        private Guid _approvalTypeId;
        /// <summary>
        /// The serialized name comes from the property CreationTime, not from this field; the same
        /// holds for _modifiedDate and LastUpdateTime.
        /// </summary>
        private DateTimeOffset _createdDate;
        private DateTimeOffset _modifiedDate;
        private string _requestor;
        private MetadataValueCollection _metadata;
        /// <summary>
        /// Nullable, unlike the other two times, which default to DateTimeOffset.MinValue when
        /// never set.
        /// </summary>
        private DateTimeOffset? _expiryDate;
        /// <summary>
        /// Defaults to Pending because that member has the value 0.
        /// </summary>
        private ApprovalRequestStatusEnum _status;

        /// <summary>
        /// Excluded from [Serializable]-style serialization; unknown data-contract members are
        /// round-tripped only through the ExtensionData property below.
        /// </summary>
        [NonSerialized]
        private ExtensionDataObject _extData;

        #endregion

        #region Properties


        [DataMember]
        public Guid ApprovalRequestId
        {
            get { return _approvalRequestId; }
            // Raises PropertyChanged on every assignment, even when the new value equals the old
            // one; each setter below does the same.
            set
            {
                _approvalRequestId = value;
                NotifyPropertyChanged("ApprovalRequestId");
            }
        }

        [DataMember]
        public Guid ApprovalTypeId
        {
            get { return _approvalTypeId; }
            set
            {
                _approvalTypeId = value;
                NotifyPropertyChanged("ApprovalTypeId");
            }
        }

        [DataMember]
        public string Requestor
        {
            get { return _requestor; }
            set
            {
                _requestor = value;
                NotifyPropertyChanged("Requestor");
            }
        }

        [DataMember]
        public DateTimeOffset CreationTime
        {
            get { return _createdDate; }
            // The notification name must match the property name, not the field name; renaming the
            // property without updating this string silently breaks listeners.
            set
            {
                _createdDate = value;
                NotifyPropertyChanged("CreationTime");
            }
        }

        [DataMember]
        public DateTimeOffset LastUpdateTime
        {
            get { return _modifiedDate; }
            set
            {
                _modifiedDate = value;
                NotifyPropertyChanged("LastUpdateTime");
            }
        }

        [DataMember]
        public MetadataValueCollection Metadata
        {
            get { return _metadata; }
            set
            {
                _metadata = value;
                NotifyPropertyChanged("Metadata");
            }
        }

        [DataMember]
        public ApprovalRequestStatusEnum Status
        {
            get { return _status; }
            set
            {
                _status = value;
                NotifyPropertyChanged("Status");
            }
        }

        [DataMember]
        public DateTimeOffset? ExpiryTime
        {
            get { return _expiryDate; }
            set
            {
                _expiryDate = value;
                NotifyPropertyChanged("ExpiryTime");
            }
        }

        #endregion Properties

        #region IExtensibleDataObject Implementation

        /// <summary>
        /// Implemented explicitly, so the data contract serializer can fill and read it while
        /// ordinary callers of the class do not see it.
        /// </summary>
        ExtensionDataObject IExtensibleDataObject.ExtensionData
        {
            get { return _extData; }
            set { _extData = value; }
        }
        #endregion

        #region Constructors

        public ApprovalRequest()
        {
        }
        #endregion Constructors

        #region Event Definitions

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so derived types can add behaviour; when nothing is subscribed the
        /// null-conditional call does nothing.
        /// </summary>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Event Definitions
    }
}
