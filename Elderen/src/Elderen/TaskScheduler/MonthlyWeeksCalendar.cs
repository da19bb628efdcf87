using System;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// This calendar allows you to include weeks in the month, or the last week of
    /// the month.  For example, you can schedule something so that it runs on the
    /// first week of every month, but not on subsequent weeks.
    /// </summary>
    public class MonthlyWeeksCalendar : BaseCalendar
    {
        private WhichWeek _includeWeeks;
        private DaysOfTheWeek _includeDays;
        private bool _includeLastWeekOfMonth;

        /// <summary>
        /// Initializes a new instance of this class. 
        /// </summary>
        public MonthlyWeeksCalendar() : base() { }

        /// <summary>
        /// Flags of the included weeks of the month.
        /// </summary>
        public WhichWeek IncludedWeeks
        {
            get { return _includeWeeks; }
            set
            {
                this._includeWeeks = value;
                // Also sets the separate last-week flag to match, which IsLocalTimeIncluded checks
                // alongside the week flags.
                this._includeLastWeekOfMonth = this._includeWeeks.HasFlag(WhichWeek.LastWeek);
            }
        }

        /// <summary>
        /// Flags of the included days of the week.
        /// </summary>
        public DaysOfTheWeek IncludeDays
        {
            get { return _includeDays; }
            set { _includeDays = value; }
        }

        /// <summary>
        /// Gets whether or not this Calendar includes the last week of every month.
        /// Setting it to true adds WhichWeek.LastWeek to the included weeks.
        /// </summary>
        [Obsolete("If IncludedWeeks includes WhichWeek.LastWeek then this will include the last week of the month.")]
        public bool IncludeLastWeekOfMonth
        {
            get { return this._includeLastWeekOfMonth; }
            set
            {
                // Only true has an effect, adding LastWeek to the weeks; passing false changes
                // nothing.
                if (value) { this._includeWeeks |= WhichWeek.LastWeek; this._includeLastWeekOfMonth = true; }
            }
        }

        private bool AnyWeeksIncluded
        {
            // Weekday flags are not checked here; with no weeks set, nothing is included even if
            // days are set.
            get { return _includeWeeks != 0 || _includeLastWeekOfMonth; }
        }

        /// <summary>
        /// Determines if a time is included in this calendar and in any Inner Calendar.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public override bool IsTimeIncluded(DateTimeOffset time)
        {
            bool bInclude = false;

            if (AnyWeeksIncluded && base.IsTimeIncluded(time))
            {
                // The weekday and day of month are read on TimeZone's wall clock.
                DateTimeOffset localTime = TimeZoneInfo.ConvertTime(time, TimeZone);
                if (IsLocalTimeIncluded(localTime))
                {
                    bInclude = true;
                }
            }
            return bInclude;
        }

        /// <summary>
        /// Gets the next time that is allowed by this calendar and its InnerCalendar.
        /// </summary>
        /// <param name="time">The DateTime to look from</param>
        /// <returns>The next DateTime that is not excluded</returns>
        public override DateTimeOffset GetNextIncludedTime(DateTimeOffset time)
        {
            DateTimeOffset nextTime = DateTimeOffset.MinValue;

            if (AnyWeeksIncluded)
            {
                DateTimeOffset previous = EnsureLocalTimeZone(time);
                // Caps the search at 120 day steps; MinValue is returned if none match.
                int safetyCounter = 120;
                do
                {
                    DateTimeOffset next = base.GetNextIncludedTime(previous);
                    // MinValue from the inner chain means no time was found, so the search ends.
                    if (DateTimeOffset.MinValue == next)
                    {
                        break;
                    }
                    previous = EnsureLocalTimeZone(next);
                    if (IsLocalTimeIncluded(previous))
                    {
                        nextTime = previous;
                        break;
                    }
                    // Moves to the same time of day on the next day.
                    previous = previous.AddDays(1);
                } while (--safetyCounter > 0);
            }

            return nextTime;
        }

        private bool IsLocalTimeIncluded(DateTimeOffset localTime)
        {
            bool bInclude = false;
            // Maps DayOfWeek to the DaysOfTheWeek flag so it can be tested against the included
            // days.
            DaysOfTheWeek localTimeDayOfWeek = WeeklyCalendar.GetDayOfWeekFromDTDayOfWeek(localTime.DayOfWeek);
            if (_includeDays.HasFlag(localTimeDayOfWeek))
            {
                bool isLast;
                WhichWeek localWeek = GetLocalDayOfWeekIndex(localTime, out isLast);
                // A date can match either by its week index or as the last such weekday. For
                // example, the 29th of a 31-day month has index 4 and is also last.
                if (_includeWeeks.HasFlag(localWeek) || (_includeLastWeekOfMonth && isLast))
                {
                    bInclude = true;
                }
            }

            return bInclude;
        }

        /// <summary>
        /// Calculate the which week of the month for a date in the month.
        /// </summary>
        /// <param name="localTime">Any day in the month.</param>
        /// <param name="isLastOfGivenDayOfWeekInMonth">If this is the last week of the month</param>
        /// <returns></returns>
        private static WhichWeek GetLocalDayOfWeekIndex(DateTimeOffset localTime, out bool isLastOfGivenDayOfWeekInMonth)
        {
            // 0 indexed
            int localTimeDayOfWeekIndex = (localTime.Day - 1) / 7;

            // Counts as last if the same weekday a week later falls in another month. Example: the
            // 25th of a 31-day month plus 7 days is the 1st of the next month, so it is last.
            DateTimeOffset dayNextWeek = localTime.AddDays(7);
            isLastOfGivenDayOfWeekInMonth = (dayNextWeek.Month != localTime.Month);

            // Index 0 to 4 maps to flag value 1, 2, 4, 8 or 16. Example: the 15th gives (15 - 1) /
            // 7 = 2, so the value is 4.
            return (WhichWeek)(short)(1 << localTimeDayOfWeekIndex);
        }
        /// <summary>
        /// Creates a copy of this Calendar.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The weekday flags are a value type and are already copied by MemberwiseClone.
            var clone = (MonthlyWeeksCalendar)base.Clone();
            clone._includeWeeks = _includeWeeks;
            clone._includeLastWeekOfMonth = _includeLastWeekOfMonth;
            return clone;
        }

        /// <summary>
        /// Gets a 32-bit signed hashcode.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            int inner = 0;
            if (InnerCalendar != null)
            {
                inner = InnerCalendar.GetHashCode();
            }
            // The + binds tighter than ^, so this is the weeks hash XOR (32 when the last-week
            // flag is set, plus 5 * inner hash).
            return _includeWeeks.GetHashCode() ^ ((_includeLastWeekOfMonth) ? 1 << 5 : 0) + 5 * inner;
        }

        /// <summary>
        /// Returns true if the given calendar refers to the same value.
        /// </summary>
        /// <param name="obj">The MonthlyWeeksCalendar object to use</param>
        /// <returns>true if equal, false if not</returns>
        public bool Equals(MonthlyWeeksCalendar obj)
        {
            bool matches = false;
            if (obj != null)
            {
                if (object.Equals(InnerCalendar, obj.InnerCalendar)
                    && _includeLastWeekOfMonth == obj._includeLastWeekOfMonth
                    && _includeWeeks == obj._includeWeeks
                    && _includeDays == obj._includeDays)
                {
                    matches = true;
                }
            }
            return matches;
        }

        /// <summary>
        /// Returns true if an object refers to the same calendar value.
        /// </summary>
        /// <param name="obj">The object to use</param>
        /// <returns>true if equal, false if not</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is MonthlyWeeksCalendar))
            {
                return false;
            }
            else
            {
                return Equals((MonthlyWeeksCalendar)obj);
            }
        }
    }
}
