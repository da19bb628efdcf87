/*
 * Computes the next fire time for calendar-based triggers. ResolveNext picks a first candidate,
 * then steps it forward with MoveNextInterval until it is neither in the past nor before the start
 * boundary, giving up past the end boundary, and optionally adds a random delay. Derived resolvers
 * supply the calendar through GetCalendar and their interval filtering through
 * GetNextIncludedTime, which both the stepping and the random delay pass through.
 */
using System;

namespace Elderen.TaskScheduler.Providers
{
    public abstract class BaseTriggerResolver
    {
        public virtual DateTimeOffset? ResolveNext(ICalendarTrigger trigger, DateTimeOffset? lastTriggered, TimeZoneInfo timeZoneInfo)
        {
            DateTimeOffset? nextTime = null;

            if (trigger == null)
            {
                throw new ArgumentNullException("trigger");
            }

            // A trigger without a StartBoundary never fires, so null is returned.
            if (trigger.StartBoundary.HasValue)
            {
                var calendar = GetCalendar(trigger, timeZoneInfo);

                DateTimeOffset result;
                // The first run starts from the calendar's next included time at the start
                // boundary; later runs step one interval past the last fire time.
                if (!lastTriggered.HasValue)
                {
                    result = calendar.GetNextIncludedTime(trigger.StartBoundary.Value);
                }
                else
                {
                    result = MoveNextInterval(lastTriggered.Value, trigger, calendar);
                }

                // Read once, so every candidate in the loop is compared against the same instant.
                DateTimeOffset now = DateTimeOffset.Now;

                while (true)
                {
                    // MinValue means the calendar has no later included time, and the search ends
                    // with null.
                    if (DateTimeOffset.MinValue == result)
                    {
                        break;
                    }

                    if (trigger.EndBoundary.HasValue)
                    {
                        if (result > trigger.EndBoundary.Value)
                        {
                            break;
                        }
                    }

                    if (result >= now)
                    {
                        if (result >= trigger.StartBoundary.Value)
                        {
                            nextTime = calendar.EnsureLocalTimeZone(result);

                            if (!trigger.RandomDelay.HasValue)
                            {
                                break;
                            }

                            nextTime = GetNextRandom(nextTime.Value, trigger.RandomDelay.Value, trigger, calendar);
                            break;
                        }
                    }

                    // Candidates in the past or before the start boundary are skipped by stepping
                    // one more interval.
                    result = MoveNextInterval(result, trigger, calendar);
                }
            }

            return nextTime;
        }

        protected abstract DateTimeOffset GetNextIncludedTime(DateTimeOffset time, ICalendarTrigger trigger, ICalendar calendar);

        protected abstract ICalendar GetCalendar(ICalendarTrigger trigger, TimeZoneInfo timeZoneInfo);

        protected virtual DateTimeOffset MoveNextInterval(DateTimeOffset lastTriggered, ICalendarTrigger trigger, ICalendar calendar)
        {
            DateTimeOffset from;
            if (trigger.Repetition != null && trigger.Repetition.Interval != null)
            {
                from = lastTriggered + trigger.Repetition.Interval.Value;
            }
            else
            {
                // Without a repetition interval, the next candidate is the following day at the
                // start boundary's time of day.
                from = calendar.EnsureLocalTimeZone(BaseTriggerResolver.StartOfNextDay(lastTriggered, trigger.StartBoundary?.TimeOfDay));
            }

            return GetNextIncludedTime(from, trigger, calendar);
        }

        /// <summary>
        /// Keeps the original offset and uses only the whole hours, minutes and seconds of
        /// dayStartTime: 23:10 with a start time of 09:30:15.5 gives 09:30:15 on the next day, and
        /// a null start time gives midnight.
        /// </summary>
        public static DateTimeOffset StartOfNextDay(DateTimeOffset dateTime, TimeSpan? dayStartTime)
        {
            DateTimeOffset nextDayStartTime = dateTime.AddDays(1);
            if (dayStartTime.HasValue)
            {
                nextDayStartTime = new DateTimeOffset(nextDayStartTime.Year, nextDayStartTime.Month, nextDayStartTime.Day, dayStartTime.Value.Hours, dayStartTime.Value.Minutes, dayStartTime.Value.Seconds, nextDayStartTime.Offset);
            }
            else
            {
                nextDayStartTime = new DateTimeOffset(nextDayStartTime.Year, nextDayStartTime.Month, nextDayStartTime.Day, 0, 0, 0, nextDayStartTime.Offset);
            }

            return nextDayStartTime;
        }

        protected DateTimeOffset GetNextRandom(DateTimeOffset next, TimeSpan randomDelay, ICalendarTrigger trigger, ICalendar calendar)
        {
            // Adds a uniform random number of seconds in [0, randomDelay), so a 10-minute delay
            // with NextDouble 0.5 adds 300 seconds. The delayed time is re-filtered through
            // GetNextIncludedTime, and when that yields MinValue the undelayed time is returned.
            double ticks = (double)randomDelay.TotalSeconds;
            var random = new Random();
            double extraSeconds = random.NextDouble() * ticks;

            DateTimeOffset result = next.AddSeconds(extraSeconds);
            DateTimeOffset nextIncludedDay = GetNextIncludedTime(result, trigger, calendar);

            if(DateTimeOffset.MinValue == nextIncludedDay)
            {
                nextIncludedDay = next;
            }

            return nextIncludedDay; 
        }
    }
}
