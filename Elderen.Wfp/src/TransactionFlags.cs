using System;

namespace Elderen.Wfp
{
    /// <summary>
    /// The flags of FwpmTransactionBegin0; 0 begins a read/write transaction.
    /// </summary>
    [Flags]
    public enum TransactionFlags : uint
    {
        None = 0,
    }
}
