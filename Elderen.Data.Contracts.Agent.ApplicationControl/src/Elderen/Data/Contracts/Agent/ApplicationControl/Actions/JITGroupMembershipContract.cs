/*
 * Action contract describing group membership: a group name, whether to remove it on exit, a time
 * in seconds and a flag named SuppressSudoPassword. It only carries data through the data contract
 * and writes no legacy XML of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid( "bf91e8f0-1edc-43bf-bd00-281e55f72633" )]
    public class JITGroupMembershipContract : ApplicationActionContract
    {

        private string _group;
        [DataMember]
        public string Group
        {
            get { return _group; }
            set { _group = value; NotifyPropertyChanged( "Group" ); }
        }

        private bool _removeOnExit;
        [DataMember]
        public bool RemoveOnExit
        {
            get { return _removeOnExit; }
            set { _removeOnExit = value; NotifyPropertyChanged( "RemoveOnExit" ); }
        }

        /// <summary>
        /// Plain int with no range check here, so zero or negative values are stored as given.
        /// </summary>
        private int _timeInGroupSec;
        [DataMember]
        public int TimeInGroupSec
        {
            get { return _timeInGroupSec; }
            set { _timeInGroupSec = value; NotifyPropertyChanged( "TimeInGroupSec" ); }
        }

        private bool _suppressSudoPassword;
        [DataMember]
        public bool SuppressSudoPassword
        {
            get { return _suppressSudoPassword; }
            set { _suppressSudoPassword = value; NotifyPropertyChanged( "SuppressSudoPassword" ); }
        }
    }
}
