/*
 * Weekly resolver using the trigger's weekly calendar that keeps only candidates in weeks that are
 * a multiple of WeeksInterval after the start boundary.
 */
using System;

namespace Elderen.TaskScheduler.Providers
{
    public class WeeklyTriggerResolver : BaseTriggerResolver, ICalendarTriggerResolutionProvider<WeeklyTrigger>
    {
        public WeeklyTriggerResolver()
        {
        }

        protected override DateTimeOffset GetNextIncludedTime(DateTimeOffset time, ICalendarTrigger trigger, ICalendar calendar)
        {
            DateTimeOffset test = time;

            while (true)
            {
                test = calendar.GetNextIncludedTime(test);

                // Weeks come from whole elapsed days, time of day included, divided by 7: with
                // WeeksInterval 2, 10 days is week 1 and rejected, and 14 days is week 2 and
                // accepted. A rejected candidate retries from the next day's start time.
                int weeksElapsed = ((int)test.Subtract(trigger.StartBoundary.Value).TotalDays) / 7;

                if ((weeksElapsed % ((WeeklyTrigger)trigger).WeeksInterval) == 0)
                {
                    break;
                }

                test = calendar.EnsureLocalTimeZone(BaseTriggerResolver.StartOfNextDay(test, trigger.StartBoundary?.TimeOfDay));
            }

            return test;
        }

        protected override ICalendar GetCalendar(ICalendarTrigger trigger, TimeZoneInfo timeZoneInfo)
        {
            return ((WeeklyTrigger)trigger).GetWeeklyCalendar(timeZoneInfo);
        }
    }
}
