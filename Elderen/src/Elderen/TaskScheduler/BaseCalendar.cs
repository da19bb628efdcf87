using System;
using System.Linq;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Base class that all calendars inherit from.
    /// </summary>
    public class BaseCalendar : ICalendar, ICloneable
    {
        /// <summary>
        /// A useful timespan for the length of 1 day
        /// </summary>
        public static readonly TimeSpan OneDay = new TimeSpan(24, 0, 0);

        private TimeZoneInfo _timeZone;
        private ICalendar _innerCalendar;

        /// <summary>
        /// Use this to specify a certain timezone for this calendar to
        /// operate on.  Defaults to local TimeZone.
        /// </summary>
        public TimeZoneInfo TimeZone
        {
            // Lazily defaults to the local zone on first read, so this getter never returns null.
            get
            {
                if (this._timeZone == null)
                {
                    this._timeZone = TimeZoneInfo.Local;
                }
                return this._timeZone;
            }
            set
            {
                // Pushed down so every calendar in a chain reads days in the same zone.
                if (this._innerCalendar != null)
                {
                    this._innerCalendar.TimeZone = value;
                }
                this._timeZone = value;
            }
        }

        /// <summary>
        /// Chain another calendar to this one.  In the event that both calendars
        /// exclude time (we've reached the end of valid times), the inner calendar
        /// will be consulted for a new time.  For example you can exlude any times
        /// not between 10am-11am and each day.  But you can then chain a DailyCalendar
        /// to only include times between the hours of 9am-6pm M-F.  Assuming they 
        /// are inclusive, you will respectively get times between 10am-11am weekdays 
        /// only.
        /// 
        /// Times are also tested for inclusion in the order WeeklyCalendar, MonthlyCalendar, YearlyCalendar.
        /// </summary>
        public ICalendar InnerCalendar
        {
            get { return this._innerCalendar; }
            set
            {
                this._innerCalendar = value;
                if (this._innerCalendar != null)
                {
                    // Passes the raw field, which stays null until TimeZone is set or read on this
                    // calendar.
                    this._innerCalendar.TimeZone = this._timeZone;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of this class, with no exclusions.
        /// </summary>
        public BaseCalendar()
        {
        }

        /// <summary>
        /// Determines whether a calendar includes a certain time.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public virtual bool IsTimeIncluded(DateTimeOffset time)
        {
            // The inner calendar acts as a veto: a time is included only if every calendar in the
            // chain includes it.
            if ((this._innerCalendar != null) && (!this._innerCalendar.IsTimeIncluded(time)))
            {
                // this calendar's inner calendar may exclude a time that would otherwise be included.
                return false;
            }

            return true;

            // Usage: This function should be overridden in all the child calendars.
            // Inherent functionality: If this calendar or the inner calendar does not include a certian time,
            // Time is not included in this calendar.
        }


        /// <summary>
        /// Returns time this calendar should be included next.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public virtual DateTimeOffset GetNextIncludedTime(DateTimeOffset time)
        {
            // Usage: This function should be overridden, but called in all the child function.
            //      Call base.GetNextIncludedTime() should be the first thing your child calendar classes do when 
            //      overriding this method.
            // Inherent functionality: Check InnerCalendar for next included time, who knows better?
            if (this._innerCalendar != null)
            {
                // Subclasses call this first and then test the returned time against their own
                // rules.
                return this._innerCalendar.GetNextIncludedTime(time);
            }

            // With no inner calendar the input comes back unchanged, so subclass search loops must
            // advance the day themselves.
            return time;
        }

        /// <summary>
        /// Converts to the base calendar TimeZone value.
        /// </summary>
        /// <param name="dto">The <see cref="DateTimeOffset"/> to adjust.</param>
        /// <returns>The adjusted <see cref="DateTimeOffset"/>.</returns>
        public virtual DateTimeOffset EnsureLocalTimeZone(DateTimeOffset dto)
        {
            // Convert times back to local, so they are all on the same page.
            DateTimeOffset converted = TimeZoneInfo.ConvertTime(dto, TimeZone);

            // ConvertTime will lie to us about local time, and screw up our Offset
            // if we gave it a non-local time, like UTC.  If we pass in a UTC time
            // it will return us a local time.  Since there is no constructor for
            // DateTimeOffset that will let us specify kind of time, we need to
            // revert back by the time difference as if the TimeZone change didn't
            // happen.  Confusing?  Yes, because this is actually what DateTimeOffset
            // *should* do, but doesn't.
            TimeSpan diff = converted.Offset - dto.Offset;
            // Keeps the input's wall-clock value but gives it the zone's offset. Example: 12:00
            // +00:00 in a +02:00 zone converts to 14:00 +02:00, diff is 2 hours, and the result is
            // 12:00 +02:00.
            return converted - diff;
        }

        /// <summary>
        /// Creates a copy of this Calendar.
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // MemberwiseClone shares the inner calendar reference; below it is replaced with a
            // copy of its own.
            BaseCalendar clone = (BaseCalendar)MemberwiseClone();

            if (this.InnerCalendar != null)
            {
                // Set through the property so the copied inner calendar also receives this
                // calendar's zone field.
                clone.InnerCalendar = (ICalendar)this.InnerCalendar.Clone();
            }

            return clone;
        }

        /// <summary>
        ///  Helper to compare arrays element by element.
        /// </summary>
        /// <param name="array1"></param>
        /// <param name="array2"></param>
        /// <returns></returns>
        protected static bool ArraysEqualElementsOnEqualPlaces(Array array1, Array array2)
        {
            // A null array, or a null element in array1 that gets compared, throws rather than
            // returning false.
            if (array1.Length != array2.Length)
            {
                // They are not the same length, and thus could not possibly match
                return false;
            }

            bool isFound = true;
            // After the first mismatch, later elements are not compared and the result stays
            // false.
            for (int index = 0; index < array1.Length; index++)
            {
                // Are we still pretty confident they match?
                if (isFound)
                {
                    // test the elements themselves for equality.
                    isFound &= array1.GetValue(index).Equals(array2.GetValue(index));
                }
            }

            // Are the elements present?
            return isFound;
        }
    }
}
