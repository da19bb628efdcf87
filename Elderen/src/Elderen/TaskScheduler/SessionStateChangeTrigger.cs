using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Runs when a user session connects, disconnects, locks or unlocks.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class SessionStateChangeTrigger : Trigger, ITriggerDelay
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public SessionStateChangeTrigger() : base() { }

        /// <summary>
        /// The time to wait after the event before the task is started.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? Delay { get; set; }

        /// <summary>
        /// The SID of the user whose session is watched; null for any user.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string UserSid { get; set; }

        /// <summary>
        /// The kind of session change that runs the task.
        /// </summary>
        [DataMember]
        public TaskSessionStateChangeType StateChange { get; set; }
    }
}
