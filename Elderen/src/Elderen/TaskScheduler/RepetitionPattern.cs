using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// How often a task is restarted after its trigger fires, and for how long.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class RepetitionPattern
    {
        /// <summary>
        /// How long the pattern is repeated; null repeats indefinitely.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? Duration { get; set; }

        /// <summary>
        /// The time between each restart of the task.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? Interval { get; set; }

        /// <summary>
        /// Whether a running instance is stopped at the end of the duration.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool? StopAtDurationEnd { get; set; }
    }
}
