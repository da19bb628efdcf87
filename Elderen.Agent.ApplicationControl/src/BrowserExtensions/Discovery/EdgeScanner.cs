using System.Collections.Generic;
using System.IO;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Models;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery
{
    /// <summary>
    /// Scanner for Microsoft Edge browser extensions
    /// </summary>
    public class EdgeScanner : ChromiumScannerBase
    {
        /// <summary>
        /// Gets the browser name
        /// </summary>
        public override string BrowserName => "Edge";

        /// <summary>
        /// Gets the relative path from user profile to Edge user data directory
        /// </summary>
        protected override string UserDataRelativePath =>
            @"AppData\Local\Microsoft\Edge\User Data";

        /// <summary>
        /// Gets extension states from Edge's preferences.
        /// Uses Secure Preferences first and falls back to Preferences when
        /// no extension states were found there.
        /// </summary>
        /// <param name="userDataRoot">Path to Edge user data directory</param>
        /// <param name="browserProfileDir">Profile directory name</param>
        /// <returns>Dictionary of extension states keyed by extension ID</returns>
        protected override Dictionary<string, ChromiumExtensionState> GetExtensionStates(
            string userDataRoot,
            string browserProfileDir)
        {
            // If Secure Preferences has no extension settings at all, the states come from
            // Preferences instead. The two files are never merged.
            var states = ParseSecurePreferences(userDataRoot, browserProfileDir);
            // A non-empty Secure Preferences result is used as is, even if it is missing entries
            // that Preferences has.
            if (states.Count == 0)
                states = ParsePreferencesFile(userDataRoot, browserProfileDir);
            return states;
        }
    }
}
