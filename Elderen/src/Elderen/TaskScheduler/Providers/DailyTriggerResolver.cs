/*
 * Daily resolver: the calendar comes from the trigger's daily calendar, and candidates are kept
 * only on days whose distance from the start date is a multiple of DaysInterval.
 */
using System;

namespace Elderen.TaskScheduler.Providers
{
    public class DailyTriggerResolver : BaseTriggerResolver, ICalendarTriggerResolutionProvider<DailyTrigger>
    {
        public DailyTriggerResolver()
        {
        }

        protected override DateTimeOffset GetNextIncludedTime(DateTimeOffset time, ICalendarTrigger trigger, ICalendar calendar)
        {
            DateTimeOffset test = time;

            while (true)
            {
                test = calendar.GetNextIncludedTime(test);

                // Counts calendar days between dates and ignores time of day: with DaysInterval 3,
                // day 4 leaves remainder 1 and moves on to the next day's start time, while day 6
                // is accepted. A DaysInterval of zero throws DivideByZeroException.
                int daysElapsed = (test.Date - trigger.StartBoundary.Value.Date).Days;
                if ((daysElapsed % ((DailyTrigger)trigger).DaysInterval) == 0)
                {
                    break;
                }

                test = calendar.EnsureLocalTimeZone(BaseTriggerResolver.StartOfNextDay(test, trigger.StartBoundary?.TimeOfDay));
            }

            return test;
        }

        protected override ICalendar GetCalendar(ICalendarTrigger trigger, TimeZoneInfo timeZoneInfo)
        {
            return ((DailyTrigger)trigger).GetDailyCalendar(timeZoneInfo);
        }
    }
}
