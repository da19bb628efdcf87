/*
 * Declares a cloneable calendar with a time zone that tests whether a time is included and finds
 * the next included time.
 */
using System;

namespace Elderen.TaskScheduler
{
    public interface ICalendar : ICloneable
    {
        TimeZoneInfo TimeZone { get; set; }

        bool IsTimeIncluded(DateTimeOffset time);

        DateTimeOffset GetNextIncludedTime(DateTimeOffset time);

        DateTimeOffset EnsureLocalTimeZone(DateTimeOffset dto);
    }
}
