/*
 * Declares a source of profilers that can return the current one or start one by name.
 */
using System;

namespace Elderen.Diagnostics
{
    public interface IProfilingProvider
    {
        IProfiler GetCurrentProfiler();

        IProfiler Start(string name, Guid? activityId = null, ProfilingLevel level = ProfilingLevel.Default);
    }
}
