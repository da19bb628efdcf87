using System;

namespace Elderen.Wfp
{
    /// <summary>
    /// The FWPM_FILTER_FLAG_* bits of a filter.
    /// </summary>
    [Flags]
    public enum FilterFlags : uint
    {
        /// <summary>FWPM_FILTER_FLAG_PERSISTENT: the filter survives the session and reboots.</summary>
        Persistent = 0x00000001,
    }
}
