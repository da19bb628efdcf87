using System;
using Microsoft.Win32.SafeHandles;

namespace Elderen.Wfp.Win32
{
    /// <summary>
    /// An engine session handle from FwpmEngineOpen0, closed with FwpmEngineClose0.
    /// </summary>
    internal sealed class SafeEngineHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        internal SafeEngineHandle(IntPtr engineHandle) : base(true)
        {
            SetHandle(engineHandle);
        }

        protected override bool ReleaseHandle()
        {
            return Win32Native.FwpmEngineClose0(handle) == 0;
        }
    }
}
