/*
 * Declares trigger settings: optional start and end boundaries, a random delay and a repetition
 * pattern.
 */
using System;

namespace Elderen.TaskScheduler
{
    public interface ICalendarTrigger
    {
        DateTime? StartBoundary { get; set; }

        DateTime? EndBoundary { get; set; }

        TimeSpan? RandomDelay { get; set; }

        RepetitionPattern Repetition { get; set; }
    }
}
