using System;

namespace Elderen.Wfp
{
    /// <summary>
    /// The FWPM_SUBLAYER_FLAG_* bits of a sublayer.
    /// </summary>
    [Flags]
    public enum SublayerFlags : uint
    {
        None = 0,
        /// <summary>FWPM_SUBLAYER_FLAG_PERSISTENT.</summary>
        Persistent = 0x00000001,
    }
}
