/*
 * Declares the advapi32 calls that open and close a CryptoAPI provider context. On false,
 * SetLastError keeps the Win32 error for Marshal.GetLastWin32Error.
 */
namespace Elderen.Security.Cryptography {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// CryptoAPI (advapi32) context calls.
    /// </summary>
    internal static class CAPISafe {
        internal const uint PROV_RSA_FULL = 1;
        /// <summary>
        /// This flag opens a context without a key container, so pszContainer is passed as null
        /// with it.
        /// </summary>
        internal const uint CRYPT_VERIFYCONTEXT = 0xF0000000;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);
    }
}
