using System;

namespace Elderen.Diagnostics
{
    /// <summary>
    /// Times an operation; each named step is timed until it is disposed.
    /// </summary>
    public interface IProfiler : IProfilerTiming
    {
        IDisposable Step(string name);
    }
}
