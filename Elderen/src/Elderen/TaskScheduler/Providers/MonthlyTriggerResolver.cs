/*
 * Resolver for monthly triggers that takes its calendar from the trigger's yearly calendar and
 * accepts every time that calendar includes, with no extra interval filtering.
 */
using System;

namespace Elderen.TaskScheduler.Providers
{
    public class MonthlyTriggerResolver : BaseTriggerResolver, ICalendarTriggerResolutionProvider<MonthlyTrigger>
    {
        public MonthlyTriggerResolver()
        {
        }

        protected override DateTimeOffset GetNextIncludedTime(DateTimeOffset time, ICalendarTrigger trigger, ICalendar calendar)
        {
            return calendar.GetNextIncludedTime(time);
        }

        protected override ICalendar GetCalendar(ICalendarTrigger trigger, TimeZoneInfo timeZoneInfo)
        {
            return ((MonthlyTrigger)trigger).GetYearlyCalendar(timeZoneInfo);
        }
    }
}
