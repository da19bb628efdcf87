using System;
using Zendedex.Context;

namespace Zendedex.Diagnostics
{
    /// <summary>
    /// The tracked activity of the current logical call, set by the Elderen.Diagnostics.OperationContext of an activity.
    /// </summary>
    public sealed class TrackedActivityContext : ITrackedActivityContext
    {
        private const string LogicalThreadContextName = "TrackedActivityContext_Data";

        public bool? IsTracked { get; private set; }

        public Guid? ActivityId { get; private set; }

        public Guid? ParentActivityId { get; private set; }

        /// <summary>
        /// Null when no activity is set.
        /// </summary>
        public static ITrackedActivityContext Current => (ITrackedActivityContext)LogicalThreadContext.GetData(LogicalThreadContextName);

        /// <summary>
        /// All three null clears the context.
        /// </summary>
        public static void SetContext(bool? isTracked, Guid? activityId, Guid? parentActivityId)
        {
            var context = (isTracked == null && activityId == null && parentActivityId == null)
                ? null
                : new TrackedActivityContext { IsTracked = isTracked, ActivityId = activityId, ParentActivityId = parentActivityId };
            LogicalThreadContext.SetData(LogicalThreadContextName, context);
        }
    }
}
