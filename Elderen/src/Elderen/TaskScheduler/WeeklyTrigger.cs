using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Runs on the given days of every WeeksInterval weeks.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class WeeklyTrigger : Trigger, ICalendarTrigger
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public WeeklyTrigger() : base() { }

        /// <summary>
        /// The days of the week the task runs.
        /// </summary>
        [DataMember]
        public DaysOfTheWeek DaysOfWeek { get; set; }

        /// <summary>
        /// The number of weeks between runs (1 runs every week).
        /// </summary>
        [DataMember]
        public short WeeksInterval { get; set; }

        /// <summary>
        /// A delay, between zero and this value, added at random to the start time.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? RandomDelay { get; set; }

        public ICalendar GetWeeklyCalendar(TimeZoneInfo timeZoneInfo)
        {
            return new WeeklyCalendar { IncludedDays = DaysOfWeek, TimeZone = timeZoneInfo };
        }
    }
}
