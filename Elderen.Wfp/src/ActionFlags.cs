namespace Elderen.Wfp
{
    /// <summary>
    /// The filter action (FWP_ACTION_TYPE): a low ordinal combined with FWP_ACTION_FLAG_TERMINATING (0x1000).
    /// </summary>
    public enum ActionFlags : uint
    {
        /// <summary>FWP_ACTION_BLOCK.</summary>
        Block = 0x00001001,
        /// <summary>FWP_ACTION_PERMIT.</summary>
        Permit = 0x00001002,
    }
}
