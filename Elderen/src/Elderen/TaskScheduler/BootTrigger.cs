using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Runs when the system starts.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class BootTrigger : Trigger, ITriggerDelay
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public BootTrigger() : base() { }

        /// <summary>
        /// The time to wait after the event before the task is started.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? Delay { get; set; }
    }
}
