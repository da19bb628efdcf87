/*
 * Declares a disposable timing handle that is tied to an activity id and ended by Stop.
 */
using System;

namespace Elderen.Diagnostics
{
    public interface IProfilerTiming : IDisposable
    {
        Guid ActivityId { get; }

        object Stop();
    }
}
