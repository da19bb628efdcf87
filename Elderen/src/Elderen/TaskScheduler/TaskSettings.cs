/*
 * Carries a scheduled task's settings as an attribute-annotated data contract with no logic of its
 * own. Every property is nullable or a reference and marked EmitDefaultValue=false, so a null one
 * is left out of the serialized form, while any set value, even zero or false, is written.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Settings of a scheduled task as the server sends them; null leaves the scheduler's value.
    /// [DefaultValue] is the scheduler's own default, which the agent writes before applying these;
    /// [TaskCompatibility] names the lowest scheduler API version that has a setting.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class TaskSettings
    {
        /// <summary>
        /// A TimeSpan? defaults to null, not zero, so an explicit TimeSpan.Zero is still
        /// serialized.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(typeof(TimeSpan), "00:00:00")]
        public TimeSpan? DeleteExpiredTaskAfter { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(true)]
        public bool? DisallowStartIfOnBatteries { get; set; }

        /// <summary>
        /// The string Normal is converted to the ProcessPriorityClass member of that name when the
        /// attribute value is read.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(typeof(ProcessPriorityClass), "Normal")]
        public ProcessPriorityClass? Priority { get; set; }

        /// <summary>
        /// 3.00:00:00 is in d.hh:mm:ss form, so the default is three days.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(typeof(TimeSpan), "3.00:00:00")]
        public TimeSpan? ExecutionTimeLimit { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? Hidden { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? RunOnlyIfIdle { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? RunOnlyIfNetworkAvailable { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(true)]
        public bool? StopIfGoingOnBatteries { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool? WakeToRun { get; set; }

        /// <summary>
        /// IsApplicable is true here for version 1.2 or above; for 1.1 it is false, since 1.1 &lt;
        /// 1.2.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(true)]
        [TaskCompatibility(1, 2)]
        public bool? AllowDemandStart { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(true)]
        [TaskCompatibility(1, 2)]
        public bool? AllowHardTerminate { get; set; }

        /// <summary>
        /// Unlike its neighbours, this property has no DefaultValue; the enum's zero member is
        /// Parallel.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [TaskCompatibility(1, 2)]
        public TaskInstancesPolicy? MultipleInstances { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(0)]
        [TaskCompatibility(1, 2)]
        public int? RestartCount { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(typeof(TimeSpan), "00:00:00")]
        [TaskCompatibility(1, 2)]
        public TimeSpan? RestartInterval { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        [TaskCompatibility(1, 2)]
        public bool? StartWhenAvailable { get; set; }

        /// <summary>
        /// A 1.2 scheduler fails this check, as Version(1, 2) &gt;= Version(1, 3) is false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        [TaskCompatibility(1, 3)]
        public bool? DisallowStartOnRemoteAppSession { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        [TaskCompatibility(1, 3)]
        public bool? UseUnifiedSchedulingEngine { get; set; }

        /// <summary>
        /// This is the highest version that any setting in this class requires.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [DefaultValue(false)]
        [TaskCompatibility(1, 4)]
        public bool? Volatile { get; set; }

        /// <summary>
        /// A nested group with no DefaultValue or TaskCompatibility; null leaves out the whole
        /// group.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public IdleSettings IdleSettings { get; set; }
    }
}
