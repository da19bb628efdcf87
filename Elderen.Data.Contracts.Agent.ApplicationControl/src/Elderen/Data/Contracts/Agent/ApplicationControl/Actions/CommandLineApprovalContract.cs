/*
 * Carries a message and an optional approval type id as data-contract members of an application
 * action; each setter stores the value, then calls NotifyPropertyChanged with the property's name.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid("98e15c6a-83be-42ce-939e-75bbdb4ee1ee")]
    public class CommandLineApprovalContract : ApplicationActionContract
    {

        /// <summary>
        /// Nullable, so the contract may carry no approval type at all.
        /// </summary>
        private Guid? _approvalTypeId;
        private string _message;

        public CommandLineApprovalContract() { }

        [DataMember]
        public string Message
        {
            get { return _message; }
            // Notifies on every assignment, even of an unchanged value, since nothing compares the
            // old and new values.
            set { _message = value; NotifyPropertyChanged("Message"); }
        }

        [DataMember]
        public Guid? ApprovalTypeId
        {
            get { return _approvalTypeId; }
            set { _approvalTypeId = value; NotifyPropertyChanged("ApprovalTypeId"); }
        }
    }

}
