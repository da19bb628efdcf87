using System;
using System.ComponentModel.Composition;
using Elderen.Agent.Automation;
using Elderen.Diagnostics;

namespace Elderen.Agent.TaskScheduler
{
    /// <summary>
    /// Runs a scheduled command in this process the way TaskExecutor does when its task fires:
    /// through Invoke-ScheduledCommand, which reads the schedule and its command from the
    /// client-item cache.
    /// </summary>
    [Export(typeof(IScheduleProcessor))]
    public class ScheduleProcessor : IScheduleProcessor
    {
        public void ProcessScheduleDue(Guid scheduleId, bool recordRun)
        {
            new InvokeScheduledCommand { ItemId = scheduleId }.Execute();

            if (recordRun)
            {
                Logger.Info("Ran task schedule {0}", scheduleId);
            }
        }
    }
}
