/*
 * Admits times only in a chosen set of months, layered on the base calendar's own rules.
 * IsTimeIncluded and GetNextIncludedTime both need the base calendar to accept a time first and
 * then test its month, in the calendar's local time, against the IncludedMonths flags.
 * GetNextIncludedTime jumps ahead a month at a time until both checks agree. Static helpers
 * convert between month numbers and single flags.
 */
using System;

namespace Elderen.TaskScheduler
{
    public sealed class YearlyCalendar : BaseCalendar
    {
        /// <summary>
        /// Bit flags of the admitted months; the default of no flags makes the calendar admit
        /// nothing.
        /// </summary>
        private MonthsOfTheYear _includedMonths = default;
        public MonthsOfTheYear IncludedMonths
        {
            get
            {
                return _includedMonths;
            }
            set
            {
                _includedMonths = value;
            }
        }

        public YearlyCalendar() : base()
        {
        }

        private bool AnyMonthsIncluded
        {
            get
            {
                return _includedMonths != 0;
            }
        }

        public override bool IsTimeIncluded(DateTimeOffset time)
        {
            bool isIncluded = false;

            // With no months set nothing is included, whatever the base calendar says.
            if (AnyMonthsIncluded && base.IsTimeIncluded(time))
            {
                DateTimeOffset localTime = EnsureLocalTimeZone(time);
                isIncluded = _includedMonths.HasFlag(GetMonthFlag(localTime.Month));
            }

            return isIncluded;
        }

        public override DateTimeOffset GetNextIncludedTime(DateTimeOffset time)
        {
            DateTimeOffset nextIncludedTime = DateTimeOffset.MinValue;

            // With no months set, MinValue is returned at once, which callers treat as no included
            // time.
            if (AnyMonthsIncluded)
            {
                DateTimeOffset localTime = EnsureLocalTimeZone(time);

                while (true)
                {
                    // MinValue from the base calendar means nothing later is included, so the loop
                    // ends and MinValue is returned.
                    DateTimeOffset initialIncludedTime = base.GetNextIncludedTime(localTime);
                    if (DateTimeOffset.MinValue == initialIncludedTime)
                    {
                        break;
                    }

                    localTime = EnsureLocalTimeZone(initialIncludedTime);

                    if (_includedMonths.HasFlag(GetMonthFlag(localTime.Month)))
                    {
                        nextIncludedTime = localTime;
                        break;
                    }
                    else
                    {
                        // An excluded month moves the search to the 1st of the next month. The
                        // candidate's hour, minute and second are kept, but not its milliseconds.
                        // AddMonths clamps a late day such as the 31st to the next month's length
                        // before the day is reset to 1. With only March set, a January candidate
                        // at 10:15 moves to the 1st of February at 10:15, then to the 1st of March
                        // at 10:15, which is returned if the base calendar accepts it.
                        localTime = localTime.AddMonths(1);
                        localTime = new DateTimeOffset(localTime.Year, localTime.Month, 1, localTime.Hour, localTime.Minute, localTime.Second, localTime.Offset);
                    }
                }
            }

            return nextIncludedTime;
        }

        /// <summary>
        /// Maps month numbers 1 to 12 to their single flag; any other number throws
        /// ArgumentException.
        /// </summary>
        public static MonthsOfTheYear GetMonthFlag(int month)
        {
            switch (month)
            {
                case 1:
                    return MonthsOfTheYear.January;
                case 2:
                    return MonthsOfTheYear.February;
                case 3:
                    return MonthsOfTheYear.March;
                case 4:
                    return MonthsOfTheYear.April;
                case 5:
                    return MonthsOfTheYear.May;
                case 6:
                    return MonthsOfTheYear.June;
                case 7:
                    return MonthsOfTheYear.July;
                case 8:
                    return MonthsOfTheYear.August;
                case 9:
                    return MonthsOfTheYear.September;
                case 10:
                    return MonthsOfTheYear.October;
                case 11:
                    return MonthsOfTheYear.November;
                case 12:
                    return MonthsOfTheYear.December;
                default:
                    throw new ArgumentException("Invalid month of the year specified", "month");
            }
        }

        /// <summary>
        /// The inverse of GetMonthFlag, defined only for one single month flag. A combined value
        /// such as January with March, or no flag at all, throws ArgumentException.
        /// </summary>
        public static int GetMonthIndex(MonthsOfTheYear month)
        {
            switch (month)
            {
                case MonthsOfTheYear.January:
                    return 1;
                case MonthsOfTheYear.February:
                    return 2;
                case MonthsOfTheYear.March:
                    return 3;
                case MonthsOfTheYear.April:
                    return 4;
                case MonthsOfTheYear.May:
                    return 5;
                case MonthsOfTheYear.June:
                    return 6;
                case MonthsOfTheYear.July:
                    return 7;
                case MonthsOfTheYear.August:
                    return 8;
                case MonthsOfTheYear.September:
                    return 9;
                case MonthsOfTheYear.October:
                    return 10;
                case MonthsOfTheYear.November:
                    return 11;
                case MonthsOfTheYear.December:
                    return 12;
                default:
                    throw new ArgumentException("Invalid month of the year specified", "month");
            }
        }

        public override object Clone()
        {
            // The base clone is cast back to this type, and the month flags are copied onto it.
            YearlyCalendar clone = (YearlyCalendar)base.Clone();
            clone._includedMonths = this._includedMonths;

            return clone;
        }

        public override int GetHashCode()
        {
            int innerHashCode = 0;
            if (this.InnerCalendar != null)
            {
                innerHashCode = this.InnerCalendar.GetHashCode();
            }
            // Combines the month flags with the inner calendar's hash, using 0 when there is no
            // inner calendar.
            return this._includedMonths.GetHashCode() ^ innerHashCode;
        }

        public bool Equals(YearlyCalendar obj)
        {
            bool isEqual = false;

            // Equal only when this instance has an inner calendar equal to the other's and both
            // hold the same month flags.
            if (obj != null && InnerCalendar != null && InnerCalendar.Equals(obj.InnerCalendar) && this._includedMonths == obj._includedMonths)
            {
                isEqual = true;
            }

            return isEqual;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is YearlyCalendar))
            {
                return false;
            }

            return this.Equals((YearlyCalendar)obj);
        }
    }
}
