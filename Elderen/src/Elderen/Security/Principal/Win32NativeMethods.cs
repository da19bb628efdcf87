/*
 * Declares the advapi32 entry points used for logon tokens; SetLastError lets callers read the
 * failure code through Marshal.GetLastWin32Error right after a failed call.
 */
namespace Elderen.Security.Principal {
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using Security;

    using Microsoft.Win32.SafeHandles;
    using Elderen.Win32.SafeHandles;
    using Elderen.Win32;

    internal class Win32NativeMethods {
        #region Interop Methods
        #region Con Tokens
        /// <summary>
        /// The token comes back as a SafeTokenHandle, so the runtime releases it even if the caller
        /// never closes it.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern Int32 LogonUser(String lpszUserName, String lpszDomain, String lpszPassword, Int32 dwLogonType, Int32 dwLogonProvider, out SafeTokenHandle phToken);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public extern static int DuplicateToken(IntPtr hToken, int impersonationLevel, ref IntPtr hNewToken);

        #endregion
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public extern static Boolean RevertToSelf();
        #endregion


    }
}
