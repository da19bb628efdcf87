using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Runs on the given days of the given weeks of the given months.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class MonthlyDOWTrigger : Trigger, ICalendarTrigger
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public MonthlyDOWTrigger() : base() { }

        /// <summary>
        /// The days of the week the task runs.
        /// </summary>
        [DataMember]
        public DaysOfTheWeek DaysOfWeek { get; set; }

        /// <summary>
        /// The weeks of the month the task runs.
        /// </summary>
        [DataMember]
        public WhichWeek WeeksOfMonth { get; set; }

        /// <summary>
        /// The months of the year the task runs.
        /// </summary>
        [DataMember]
        public MonthsOfTheYear MonthsOfYear { get; set; }

        /// <summary>
        /// A delay, between zero and this value, added at random to the start time.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? RandomDelay { get; set; }

        public ICalendar GetYearlyCalendar(TimeZoneInfo timeZoneInfo)
        {
            var weeks = new MonthlyWeeksCalendar { IncludedWeeks = WeeksOfMonth, IncludeDays = DaysOfWeek };
            return new YearlyCalendar { IncludedMonths = MonthsOfYear, InnerCalendar = weeks, TimeZone = timeZoneInfo };
        }
    }
}
