using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Runs every DaysInterval days at the time of day of the start boundary.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class DailyTrigger : Trigger, ICalendarTrigger
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public DailyTrigger() : base() { }

        /// <summary>
        /// The number of days between runs (1 runs every day).
        /// </summary>
        [DataMember]
        public short DaysInterval { get; set; }

        /// <summary>
        /// A delay, between zero and this value, added at random to the start time.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? RandomDelay { get; set; }

        /// <summary>
        /// Every day is included; the resolver applies the interval.
        /// </summary>
        public ICalendar GetDailyCalendar(TimeZoneInfo timeZoneInfo)
        {
            return new BaseCalendar { TimeZone = timeZoneInfo };
        }
    }
}
