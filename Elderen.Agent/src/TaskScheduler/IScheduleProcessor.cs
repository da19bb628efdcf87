using System;

namespace Elderen.Agent.TaskScheduler
{
    /// <summary>
    /// Runs a centrally scheduled command (a RemoteScheduledClientCommandContract client item) now.
    /// </summary>
    public interface IScheduleProcessor
    {
        /// <param name="scheduleId">The item id of the scheduled command.</param>
        /// <param name="recordRun">Whether the run is written to the agent's log.</param>
        void ProcessScheduleDue(Guid scheduleId, bool recordRun);
    }
}
