using System;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Resolves the next run of triggers of type <typeparamref name="TTrigger"/>.
    /// </summary>
    public interface ICalendarTriggerResolutionProvider<TTrigger> : ICalendarTriggerResolutionProvider
        where TTrigger : ICalendarTrigger
    {
    }
}
