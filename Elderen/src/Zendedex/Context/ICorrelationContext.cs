using System;

namespace Zendedex.Context
{
    /// <summary>
    /// A correlation scope of the logical call; disposing it ends the scope it opened.
    /// </summary>
    public interface ICorrelationContext : IDisposable
    {
        /// <summary>
        /// The innermost correlation id, or null when none is set.
        /// </summary>
        string CorrelationId { get; }
    }
}
