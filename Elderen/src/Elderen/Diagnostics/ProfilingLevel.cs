namespace Elderen.Diagnostics
{
    /// <summary>
    /// Default is 255, the byte maximum, so it is never confused with Info (0) or Verbose (1).
    /// </summary>
    public enum ProfilingLevel : byte
    {
        /// <summary>
        /// The default profiling level value. This is DB-specific contextually.
        /// </summary>
        Default = 255,

        /// <summary>
        /// Logs information that is considered the default level of detail.
        /// </summary>
        Info = 0,

        /// <summary>
        /// Logs all information available at the source.
        /// </summary>
        Verbose = 1
    }
}
