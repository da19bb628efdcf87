using System;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// This calendar includes the given days of every week.
    /// </summary>
    public class WeeklyCalendar : BaseCalendar
    {
        private DaysOfTheWeek _includedDays;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public WeeklyCalendar() : base() { }

        /// <summary>
        /// The days of the week that are included.
        /// </summary>
        public DaysOfTheWeek IncludedDays
        {
            get { return _includedDays; }
            set { _includedDays = value; }
        }

        /// <summary>
        /// Determines if a time is included in this calendar and in any Inner Calendar.
        /// </summary>
        public override bool IsTimeIncluded(DateTimeOffset time)
        {
            return _includedDays != 0 && base.IsTimeIncluded(time)
                && _includedDays.HasFlag(GetDayOfWeekFromDTDayOfWeek(EnsureLocalTimeZone(time).DayOfWeek));
        }

        /// <summary>
        /// Gets the next time, at the same time of day, that is allowed by this calendar and its InnerCalendar.
        /// </summary>
        public override DateTimeOffset GetNextIncludedTime(DateTimeOffset time)
        {
            DateTimeOffset nextTime = DateTimeOffset.MinValue;

            if (_includedDays != 0)
            {
                DateTimeOffset previous = EnsureLocalTimeZone(time);
                int safetyCounter = 120;
                do
                {
                    DateTimeOffset next = base.GetNextIncludedTime(previous);
                    if (DateTimeOffset.MinValue == next)
                    {
                        break;
                    }
                    previous = EnsureLocalTimeZone(next);
                    if (_includedDays.HasFlag(GetDayOfWeekFromDTDayOfWeek(previous.DayOfWeek)))
                    {
                        nextTime = previous;
                        break;
                    }
                    previous = previous.AddDays(1);
                } while (--safetyCounter > 0);
            }

            return nextTime;
        }

        /// <summary>
        /// Maps a <see cref="DayOfWeek"/> to its <see cref="DaysOfTheWeek"/> flag.
        /// </summary>
        public static DaysOfTheWeek GetDayOfWeekFromDTDayOfWeek(DayOfWeek dayOfWeek)
        {
            return (DaysOfTheWeek)(short)(1 << (int)dayOfWeek);
        }
    }
}
