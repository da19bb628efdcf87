using System;
using System.Collections.Generic;
using System.Linq;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// This calendar allows you to include days of the month, or the last day of
    /// the month.  For example, you can schedule something so that it runs on the
    /// 10th of every month.
    /// </summary>
    public class MonthlyCalendar : BaseCalendar
    {
        /// <summary>
        /// Holds only days 1 to 31, as the setter enforces; duplicate days collapse to one entry.
        /// </summary>
        private HashSet<int> _includedDays = new HashSet<int>();
        private bool _includeLastDayOfMonth;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public MonthlyCalendar() : base() { }

        /// <summary>
        /// Array of days of month that are included (1 to 31).
        /// </summary>
        public int[] IncludedDays
        {
            // Returns a new array on each read, in set enumeration order, which is not sorted.
            get { return _includedDays.ToArray(); }
            set
            {
                // Built aside and assigned only after every value passes, so an out-of-range day
                // throws and leaves the old days in place. Null or empty input clears all days.
                var set = new HashSet<int>();
                if (value != null && value.Length > 0)
                {
                    foreach (int nid in value)
                    {
                        if (nid < 1 || nid > 31)
                        {
                            throw new ArgumentException(string.Format("Value includes an invalid day: {0}", nid), "value");
                        }
                        set.Add(nid);
                    }
                }
                _includedDays = set;
            }
        }

        /// <summary>
        /// Gets or Sets whether or not this Calendar includes the very last
        /// day of every month, whether it be the 28th, 29th, 30th or 31st.
        /// </summary>
        public bool IncludeLastDayOfMonth
        {
            get { return _includeLastDayOfMonth; }
            set { _includeLastDayOfMonth = value; }
        }

        /// <summary>
        /// When false, IsTimeIncluded always returns false and GetNextIncludedTime always returns
        /// MinValue.
        /// </summary>
        private bool AnyDaysIncluded => _includedDays.Count != 0 || _includeLastDayOfMonth;

        /// <summary>
        /// Determines if a time is included in this calendar and in any Inner Calendar.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public override bool IsTimeIncluded(DateTimeOffset time)
        {
            bool bInclude = false;

            if (AnyDaysIncluded && base.IsTimeIncluded(time))
            {
                DateTimeOffset localTime = EnsureLocalTimeZone(time);
                bInclude = IsLocalTimeIncluded(localTime);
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

            if (AnyDaysIncluded)
            {
                DateTimeOffset previous = EnsureLocalTimeZone(time);
                // Caps the search at 120 day steps; if none of them match, MinValue is returned.
                int safetyCounter = 120;
                do
                {
                    DateTimeOffset next = base.GetNextIncludedTime(previous);
                    // MinValue from the inner chain means it found no time, so the search stops.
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
            if (_includedDays.Contains(localTime.Day))
            {
                bInclude = true;
            }
            else if (_includeLastDayOfMonth && localTime.Day >= 28)
            {
                // The last day of any month is the 28th or later, so earlier days never reach this
                // computation.
                DateTimeOffset last = GetLastDayOfMonth(localTime);
                if (last.Date == localTime.Date)
                {
                    bInclude = true;
                }
            }
            return bInclude;
        }

        /// <summary>
        /// Gets the last day of the given DateTime month.
        /// </summary>
        /// <param name="date">the date.</param>
        /// <returns>A DateTime with the same month, but the last day of that month.</returns>
        public static DateTimeOffset GetLastDayOfMonth(DateTimeOffset date)
        {
            // Example: from the 31st, AddMonths clamps into the next month; that month's 1st at
            // midnight minus one day is the last day of the input month, at 00:00 with the input's
            // offset.
            DateTimeOffset dtf = date.AddMonths(1);
            dtf = new DateTimeOffset(dtf.Year, dtf.Month, 1, 0, 0, 0, dtf.Offset);
            return dtf.AddDays(-1);
        }

        /// <summary>
        /// Creates a copy of this Calendar.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            var clone = (MonthlyCalendar)base.Clone();
            // Goes through the setter so the clone gets its own set instead of sharing the
            // original's.
            clone.IncludedDays = IncludedDays.ToArray();
            clone._includeLastDayOfMonth = _includeLastDayOfMonth;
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
            int days = 0;
            foreach (int day in _includedDays)
            {
                // Day d sets bit d, so day 31 sets the sign bit.
                days |= 1 << day;
            }
            // The + binds tighter than ^, so this is days XOR (flag hash + 5 * inner hash).
            return days ^ _includeLastDayOfMonth.GetHashCode() + 5 * inner;
        }

        /// <summary>
        /// Returns true if the given calendar refers to the same value.
        /// </summary>
        /// <param name="obj">The MonthlyCalendar object to use</param>
        /// <returns>true if equal, false if not</returns>
        public bool Equals(MonthlyCalendar obj)
        {
            bool matches = false;
            if (obj != null)
            {
                if (object.Equals(InnerCalendar, obj.InnerCalendar))
                {
                    if (_includeLastDayOfMonth == obj._includeLastDayOfMonth)
                    {
                        if (_includedDays.Count == obj._includedDays.Count)
                        {
                            // An equal count plus every day found in the other set means both sets
                            // hold the same days.
                            if (_includedDays.All(nid => obj._includedDays.Contains(nid)))
                            {
                                matches = true;
                            }
                        }
                    }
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
            if (obj == null || !(obj is MonthlyCalendar))
            {
                return false;
            }
            else
            {
                return Equals((MonthlyCalendar)obj);
            }
        }
    }
}
