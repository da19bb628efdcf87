/*
 * Declares how a trigger's next nullable run time is resolved within a time zone.
 */
using System;

namespace Elderen.TaskScheduler
{
    public interface ICalendarTriggerResolutionProvider
    {
        DateTimeOffset? ResolveNext(ICalendarTrigger trigger, DateTimeOffset? lastTriggered, TimeZoneInfo timeZoneInfo);
    }
}
