using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// The idle conditions of a scheduled command; a null value keeps the scheduler's default.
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
