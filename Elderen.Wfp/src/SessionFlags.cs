using System;

namespace Elderen.Wfp
{
    /// <summary>
    /// The FWPM_SESSION_FLAG_* bits of an engine session.
    /// </summary>
    [Flags]
    public enum SessionFlags : uint
    {
        /// <summary>A plain session: what it adds persists or not by each object's own flags.</summary>
        None = 0,
    }
}
