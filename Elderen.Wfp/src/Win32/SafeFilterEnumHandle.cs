using System;
using Microsoft.Win32.SafeHandles;

namespace Elderen.Wfp.Win32
{
    /// <summary>
    /// A filter enumeration handle from FwpmFilterCreateEnumHandle0, destroyed with
    /// FwpmFilterDestroyEnumHandle0 on the engine session that created it.
    /// </summary>
    internal sealed class SafeFilterEnumHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private readonly SafeEngineHandle _engineHandle;

        internal SafeFilterEnumHandle(SafeEngineHandle engineHandle, IntPtr enumHandle) : base(true)
        {
            _engineHandle = engineHandle;
            SetHandle(enumHandle);
        }

        protected override bool ReleaseHandle()
        {
            return Win32Native.FwpmFilterDestroyEnumHandle0(_engineHandle, handle) == 0;
        }
    }
}
