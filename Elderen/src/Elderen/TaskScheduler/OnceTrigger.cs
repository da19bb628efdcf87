using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Runs once at the start boundary, optionally repeated.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class OnceTrigger : Trigger, ICalendarTrigger
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public OnceTrigger() : base() { }

        /// <summary>
        /// A delay, between zero and this value, added at random to the start time.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? RandomDelay { get; set; }
    }
}
