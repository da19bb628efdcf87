using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Runs when a user logs on.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class LogonTrigger : Trigger, ITriggerDelay
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public LogonTrigger() : base() { }

        /// <summary>
        /// The time to wait after the event before the task is started.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? Delay { get; set; }

        /// <summary>
        /// The SID of the user whose logon runs the task; null for any user.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string UserSid { get; set; }
    }
}
