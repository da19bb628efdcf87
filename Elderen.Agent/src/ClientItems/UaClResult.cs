namespace Elderen.Agent.ClientItems
{
    /// <summary>
    /// HRESULTs that the COM face of <see cref="ClientItemManager"/> returns to native callers
    /// (<c>IClientItemManager</c> methods are PreserveSig). The failure codes are custom
    /// interface (FACILITY_ITF) codes.
    /// </summary>
    public enum UaClResult
    {
        E_OK = 0,
        S_FALSE = 1,
        E_UAC_ITEM_NOTFOUND = unchecked((int)0x80040201),
        E_UAC_ITEM_INCOMPLETE = unchecked((int)0x80040202),
    }
}
