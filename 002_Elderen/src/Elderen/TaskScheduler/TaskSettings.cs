using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using Microsoft.Win32.TaskScheduler;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// The Task Scheduler settings the server sets for a scheduled command. A null value keeps the
    /// scheduler's default, which each property names in its DefaultValue; the agent first resets
    /// the task's settings to those defaults.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class TaskSettings
    {
        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(true)]
        public bool? AllowDemandStart { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(true)]
        public bool? AllowHardTerminate { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(typeof(TimeSpan), "00:00:00")]
        public TimeSpan? DeleteExpiredTaskAfter { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(true)]
        public bool? DisallowStartIfOnBatteries { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? DisallowStartOnRemoteAppSession { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(typeof(TimeSpan), "3.00:00:00")]
        public TimeSpan? ExecutionTimeLimit { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? Hidden { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public IdleSettings IdleSettings { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(TaskInstancesPolicy.IgnoreNew)]
        public TaskInstancesPolicy? MultipleInstances { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(ProcessPriorityClass.BelowNormal)]
        public ProcessPriorityClass? Priority { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(0)]
        public int? RestartCount { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(typeof(TimeSpan), "00:00:00")]
        public TimeSpan? RestartInterval { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? RunOnlyIfIdle { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? RunOnlyIfNetworkAvailable { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? StartWhenAvailable { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(true)]
        public bool? StopIfGoingOnBatteries { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? UseUnifiedSchedulingEngine { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? Volatile { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? WakeToRun { get; set; }
    }
}
