using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// How a task waits for and reacts to the computer being idle; null leaves the scheduler's value.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class IdleSettings
    {
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? IdleDuration { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool? RestartOnIdle { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool? StopOnIdleEnd { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? WaitTimeout { get; set; }
    }
}
