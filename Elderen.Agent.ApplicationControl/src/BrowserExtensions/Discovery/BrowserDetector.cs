using System.Collections.Generic;
using Elderen.Diagnostics;
using Microsoft.Win32;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery
{
    /// <summary>
    /// Detects the supported browsers installed on the machine from their HKLM App Paths
    /// registrations and returns a scanner for each.
    /// </summary>
    public static class BrowserDetector
    {
        private const string AppPathsPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

        /// <summary>
        /// Returns the scanners of the installed browsers; empty when none is installed.
        /// </summary>
        public static List<IBrowserScanner> GetInstalledScanners()
        {
            var scanners = new List<IBrowserScanner>();
            if (IsInstalled("chrome.exe"))
                scanners.Add(new ChromeScanner());
            if (IsInstalled("msedge.exe"))
                scanners.Add(new EdgeScanner());
            if (IsInstalled("firefox.exe"))
                scanners.Add(new FirefoxScanner());

            Logger.Info("BrowserDetector: {0} supported browser(s) installed.", scanners.Count);
            return scanners;
        }

        private static bool IsInstalled(string executable)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(AppPathsPath + @"\" + executable))
            {
                return key != null;
            }
        }
    }
}
