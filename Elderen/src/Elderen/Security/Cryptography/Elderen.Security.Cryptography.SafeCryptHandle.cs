/*
 * Owns a CryptoAPI provider handle so that closing or finalizing it calls CryptReleaseContext;
 * zero and -1 count as invalid and are never released.
 */
namespace Elderen.Security.Cryptography {
    using System;
    using System.Security.Permissions;

    using Microsoft.Win32.SafeHandles;

    sealed internal class SafeCryptHandle : SafeHandleZeroOrMinusOneIsInvalid {
        #region private constructors

        private SafeCryptHandle()
            : base(ownsHandle: true) {
        }

        #endregion


        #region public constructors

        internal SafeCryptHandle(IntPtr handle)
            : base(ownsHandle: true) {
            SetHandle(handle);
        }

        #endregion

        /// <summary>
        /// The flags argument must be zero, and the native boolean is passed back as the release
        /// result.
        /// </summary>
        protected override bool ReleaseHandle() {
            return CAPISafe.CryptReleaseContext(this.handle, 0);
        }

        #region static invalid handle
        internal static SafeCryptHandle InvalidHandle { get { return new SafeCryptHandle(IntPtr.Zero); } }
        #endregion
    }
}
