/*
 * Logs a user on through the Win32 LogonUser call and returns a WindowsIdentity for the resulting
 * token. A failed logon becomes a Win32Exception that carries the last Win32 error.
 */
namespace Elderen.Security.Principal {
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Security.Principal;

    using Security.Principal;
    using Win32;
    using Microsoft.Win32.SafeHandles;
    using Win32.SafeHandles;

    public static class Logon {

        #region Logon methods
        /// <summary>
        /// Logon with different username
        /// 
        /// Pass the username as Domain\Username
        /// </summary>
        /// <param name="userName">Domain\Username</param>
        /// <param name="password">password</param>
        /// <returns></returns>
        public static WindowsIdentity LogonUser(string userName, string userDomain, string password, LogonType logonType = LogonType.LOGON32_LOGON_INTERACTIVE, LogonProvider logonProvider = LogonProvider.LOGON32_PROVIDER_DEFAULT) {
            SafeTokenHandle safeTokenHandle = null;
            SafeTokenHandle safeTokenDuplicate = null;

            try {

                // Get handle to token
                IntPtr hToken = IntPtr.Zero;

                // Call Win32 LogonUser.
                int ret = Win32NativeMethods.LogonUser(userName, userDomain, password, (int)logonType, (int)logonProvider, out safeTokenHandle);

                // LogonUser returns nonzero on success. The WindowsIdentity constructor duplicates
                // the token, so closing the original handle in the finally block leaves the
                // returned identity usable.
                if (ret != 0) {
                    return new WindowsIdentity(safeTokenHandle.DangerousGetHandle());
                } else {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

            } finally {
                // Runs whether the logon returned or threw, so the token handle is closed on every
                // path.
                if (safeTokenHandle != null)
                    safeTokenHandle.Close();

                if (safeTokenDuplicate != null)
                    safeTokenDuplicate.Close();
            }
        }

        #endregion


    }
}
