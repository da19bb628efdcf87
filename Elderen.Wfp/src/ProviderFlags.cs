using System;

namespace Elderen.Wfp
{
    /// <summary>
    /// The FWPM_PROVIDER_FLAG_* bits of a provider.
    /// </summary>
    [Flags]
    public enum ProviderFlags : uint
    {
        /// <summary>FWPM_PROVIDER_FLAG_PERSISTENT.</summary>
        Persistent = 0x00000001,
    }
}
