/*
 * Read-only settings for a startup monitor: check interval in milliseconds, CPU threshold,
 * required low-CPU time and post-boot limit in seconds, and wait handle name.
 */
namespace Elderen.Agent.ApplicationControl.Interop
{
    public interface IStartupMonitorConfig
    {
        int MonitorCheckIntervalMs { get; }
        int LowCPUPercentThreshold { get; }
        int RequiredTimeAtLowCPUSeconds { get; }
        int MaxPostBootSeconds { get; }
        string WaitHandleName { get; }
    }
}
