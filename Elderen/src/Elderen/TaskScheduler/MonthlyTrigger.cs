using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Runs on the given days of the given months.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class MonthlyTrigger : Trigger, ICalendarTrigger
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public MonthlyTrigger() : base() { }

        /// <summary>
        /// The days of the month the task runs (1 to 31).
        /// </summary>
        [DataMember]
        public int[] DaysOfMonth { get; set; }

        /// <summary>
        /// The months of the year the task runs.
        /// </summary>
        [DataMember]
        public MonthsOfTheYear MonthsOfYear { get; set; }

        /// <summary>
        /// Whether the task also runs on the last day of each month.
        /// </summary>
        [DataMember]
        public bool RunOnLastDayOfMonth { get; set; }

        /// <summary>
        /// A delay, between zero and this value, added at random to the start time.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? RandomDelay { get; set; }

        public ICalendar GetYearlyCalendar(TimeZoneInfo timeZoneInfo)
        {
            var days = new MonthlyCalendar { IncludedDays = DaysOfMonth, IncludeLastDayOfMonth = RunOnLastDayOfMonth };
            return new YearlyCalendar { IncludedMonths = MonthsOfYear, InnerCalendar = days, TimeZone = timeZoneInfo };
        }
    }
}
