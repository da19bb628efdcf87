using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// A trigger of a scheduled task as the server sends it; the subclasses add their schedule.
    /// A plain Trigger is the legacy run-once trigger.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [KnownType(typeof(DailyTrigger))]
    [KnownType(typeof(WeeklyTrigger))]
    [KnownType(typeof(MonthlyTrigger))]
    [KnownType(typeof(MonthlyDOWTrigger))]
    [KnownType(typeof(OnceTrigger))]
    [KnownType(typeof(BootTrigger))]
    [KnownType(typeof(EventTrigger))]
    [KnownType(typeof(IdleTrigger))]
    [KnownType(typeof(LogonTrigger))]
    [KnownType(typeof(RegistrationTrigger))]
    [KnownType(typeof(SessionStateChangeTrigger))]
    [Serializable]
    public class Trigger
    {
        private RepetitionPattern _repetition;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public Trigger() { }

        /// <summary>
        /// The time the trigger is activated.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DateTime? StartBoundary { get; set; }

        /// <summary>
        /// The time the trigger is deactivated.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DateTime? EndBoundary { get; set; }

        /// <summary>
        /// How often the task is run again after the trigger fires, and for how long; never null,
        /// an empty pattern does not repeat.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public RepetitionPattern Repetition
        {
            get { return _repetition ?? (_repetition = new RepetitionPattern()); }
            set { _repetition = value; }
        }
    }
}
