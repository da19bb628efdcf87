using System;

namespace Zendedex.Diagnostics
{
    /// <summary>
    /// A tracking context that abstracts centralized tracking implementation
    /// </summary>
    public interface ITrackedActivityContext
    {
        /// <summary>
        /// Whether activity is tracked (not set if not)
        /// </summary>
        bool? IsTracked { get; }

        /// <summary>
        /// Activity is for this set of information
        /// </summary>
        Guid? ActivityId { get; }

        /// <summary>
        /// Parent activity
        /// </summary>
        Guid? ParentActivityId { get; }
    }
}
