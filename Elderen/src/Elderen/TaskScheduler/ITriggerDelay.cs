using System;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Trigger delay provides an amount of time to wait after the trigger is triggered before executing an action.
    /// </summary>
    public interface ITriggerDelay
    {
        /// <summary>
        /// This is an optional delay in the format PTnHnMnS where T is the time separator, H is hours, M is minutes and S is seconds.
        /// </summary>
        /// <remarks>
        /// The duration time represents the amount of time that will pass after the start boundary is reached.
        /// </remarks>
        /// <![CDATA[
        ///   <Delay>PT5M</Delay>
        /// ]]>
        TimeSpan? Delay { get; set; }
    }
}
