/*
 * Wraps Win32 calls from shell32, user32 and advapi32 for two jobs: pulling one icon out of an
 * executable or resource file, and reading the last-write time of a registry key. Both public
 * methods get a native handle, release it in a finally block, and log through the shared static
 * Logger before returning null when the native call does not succeed. ConvertFileTimeToDateTime
 * turns the registry FILETIME into a UTC DateTime.
 */
using Elderen.Diagnostics;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace SyraTec
{
    public class Helper
    {
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phIconLarge, IntPtr[] phIconSmall, int nIcons);

        [DllImport("user32.dll", SetLastError = true)]
        static extern int DestroyIcon(IntPtr hIcon);

        //Registry Functions

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(int hKey,
      string subKey,
      int ulOptions,
      int samDesired,
      out IntPtr hkResult);

        [DllImport("advapi32.dll")]
        public static extern int RegQueryInfoKey(
         IntPtr hkey,
         out StringBuilder lpClass,
         ref uint lpcbClass,
         IntPtr lpReserved,
         out uint lpcSubKeys,
         out uint lpcbMaxSubKeyLen,
         out uint lpcbMaxClassLen,
         out uint lpcValues,
         out uint lpcbMaxValueNameLen,
         out uint lpcbMaxValueLen,
         out uint lpcbSecurityDescriptor,
         out System.Runtime.InteropServices.ComTypes.FILETIME lpftLastWriteTime);

        // closes opened hKey Value
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegCloseKey(int hKey);

        public static ILogger Logger { get; set; }

        /// <summary>
        /// Returns a managed copy of the icon at nIconIndex, taken from the large or the small slot
        /// depending on bLargeIcon, or null when the file has no icon there.
        /// </summary>
        public static Icon GetIconAtIndex(string lpszFile, int nIconIndex, bool bLargeIcon)
        {
            // can pass %SystemRoot%\\system32\\someFile.dll
            lpszFile = System.Environment.ExpandEnvironmentVariables(lpszFile);

            // A one-element array because ExtractIconEx is asked for exactly one icon; the slot
            // for the other size is passed as null.
            IntPtr[] hIcons = { IntPtr.Zero };
            int result = 0;
            try
            {
                if (bLargeIcon == true)
                {
                    result = ExtractIconEx(lpszFile, nIconIndex, hIcons, null, 1);
                }
                else
                {
                    result = ExtractIconEx(lpszFile, nIconIndex, null, hIcons, 1);
                }

                // The clone is returned so the caller's Icon stays usable after the finally block
                // destroys the native handle it came from.
                if (result > 0 && hIcons[0] != IntPtr.Zero)
                {
                    //can return only 1 icon now
                    return Icon.FromHandle(hIcons[0]).Clone() as Icon;
                }
            }
            finally
            {
                // Runs on success and failure alike, so the extracted handle is freed whether or
                // not an icon is returned.
                if (hIcons[0] != IntPtr.Zero)
                {
                    DestroyIcon(hIcons[0]);
                }
            }

            // Reached when ExtractIconEx returned zero or left the handle empty; Logger must
            // already be set, as it is used here without a null check.
            Logger.LogError($"ProgramUtility: Could not find image {nIconIndex} in file {lpszFile}");

            return null;
        }

        /// <summary>
        /// hive is a predefined root key value passed as an int; returns null when the key cannot
        /// be opened or queried.
        /// </summary>
        public static DateTime? GetRegistryKeyLastModified(int hive, string subkey)
        {
            System.IntPtr hkResult = System.IntPtr.Zero;
            System.Runtime.InteropServices.ComTypes.FILETIME lpftLastWriteTime = new();

            try
            {
                // KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY
                if (RegOpenKeyEx(hive, subkey, 0, 0x0019, out hkResult) 
                    == 0)
                {
                    StringBuilder lpClass;
                    uint lpcbClass = 0;
                    uint lpcSubKeys, lpcbMaxSubKeyLen, lpcbMaxClassLen;
                    uint lpcValues, lpcbMaxValueNameLen, lpcbMaxValueLen;
                    uint lpcbSecurityDescriptor;
                    // Only the last-write time is used; the other counts are required out
                    // parameters of the native signature.
                    if (RegQueryInfoKey(
                            hkResult,
                            out lpClass,
                            ref lpcbClass,
                            System.IntPtr.Zero,
                            out lpcSubKeys,
                            out lpcbMaxSubKeyLen,
                            out lpcbMaxClassLen,
                            out lpcValues,
                            out lpcbMaxValueNameLen,
                            out lpcbMaxValueLen,
                            out lpcbSecurityDescriptor,
                            out lpftLastWriteTime)
                        == 0)
                    {
                        return ConvertFileTimeToDateTime(lpftLastWriteTime);
                    }
                    else
                    {
                        Logger.LogWarning("ProgramUtility: RegQueryInfoKey failed for " + subkey);
                    }
                }
            }
            finally
            {
                // hkResult stays IntPtr.Zero when RegOpenKeyEx fails, so only a key that was
                // opened gets closed.
                if (hkResult != System.IntPtr.Zero)
                {
                    Helper.RegCloseKey(hkResult.ToInt32());
                }
            }
            return null;
        }

        //https://docs.microsoft.com/en-us/windows/win32/api/minwinbase/ns-minwinbase-filetime
        public static DateTime ConvertFileTimeToDateTime(System.Runtime.InteropServices.ComTypes.FILETIME fileTime)
        {
            // The (uint) cast stops sign extension: a low part of -1 would otherwise widen to all
            // ones and wipe out the high 32 bits, while with it, high 1 and low -1 give
            // 0x1FFFFFFFF.
            var longRepresentation = (uint)fileTime.dwLowDateTime | ((long)fileTime.dwHighDateTime << 32);
            return DateTime.FromFileTimeUtc(longRepresentation);
        }
    }
}
