/*
 * Resolver for monthly day-of-week triggers that takes its calendar from the trigger's yearly
 * calendar and adds no interval filtering, so every included time is a candidate.
 */
using System;

namespace Elderen.TaskScheduler.Providers
{
    public class MonthlyDOWTriggerResolver : BaseTriggerResolver, ICalendarTriggerResolutionProvider<MonthlyDOWTrigger>
    {
        public MonthlyDOWTriggerResolver()
        {
        }

        protected override DateTimeOffset GetNextIncludedTime(DateTimeOffset time, ICalendarTrigger trigger, ICalendar calendar)
        {
            return calendar.GetNextIncludedTime(time);
        }

        protected override ICalendar GetCalendar(ICalendarTrigger trigger, TimeZoneInfo timeZoneInfo)
        {
            return ((MonthlyDOWTrigger)trigger).GetYearlyCalendar(timeZoneInfo);
        }
    }
}
