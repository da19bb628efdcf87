/*
 * Holds a Windows token handle and closes it through CloseHandle when disposed or finalized.
 */
namespace Elderen.Win32.SafeHandles {
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// An access token handle, closed with CloseHandle.
    /// </summary>
    public sealed class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid {
        /// <summary>
        /// Private because interop marshalling creates instances and fills in the handle.
        /// </summary>
        private SafeTokenHandle()
            : base(ownsHandle: true) {
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Not called for 0 or -1.
        /// </summary>
        protected override bool ReleaseHandle() {
            return CloseHandle(handle);
        }
    }
}
