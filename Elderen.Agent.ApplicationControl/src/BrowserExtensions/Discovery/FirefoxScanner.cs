using System;
using System.Collections.Generic;
using System.IO;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Models;
using Elderen.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery
{
    /// <summary>
    /// Scanner for Mozilla Firefox browser extensions
    /// </summary>
    public class FirefoxScanner : IBrowserScanner
    {
        /// <summary>
        /// Gets the browser name
        /// </summary>
        public string BrowserName => "Firefox";

        /// <summary>
        /// Scans for installed Firefox browser extensions for a specific user
        /// </summary>
        /// <param name="profile">The user profile to scan</param>
        /// <returns>Collection of discovered browser extensions</returns>
        public IEnumerable<DiscoveredExtension> ScanExtensions(UserProfile profile)
        {
            if (profile == null)
                throw new ArgumentNullException(nameof(profile));

            // Firefox keeps profiles under Roaming AppData, unlike Chromium, which uses Local.
            var firefoxPath = Path.Combine(profile.ProfilePath, @"AppData\Roaming\Mozilla\Firefox");

            if (!Directory.Exists(firefoxPath))
            {
                Logger.Info("FirefoxScanner: Firefox directory not found for user {0}: {1}", profile.UserName, firefoxPath);
                yield break;
            }

            Logger.Info("FirefoxScanner: Scanning Firefox extensions for user {0} at {1}", profile.UserName, firefoxPath);

            // Parse profiles.ini to find all profiles
            var profiles = EnumerateFirefoxProfiles(firefoxPath);
            // As in the Chromium scanner, the final count is logged only if enumeration runs to
            // the end.
            var extensionCount = 0;

            foreach (var profileDir in profiles)
            {
                var profileName = Path.GetFileName(profileDir);

                foreach (var extension in ScanFirefoxProfile(profile, profileDir, profileName))
                {
                    extensionCount++;
                    yield return extension;
                }
            }

            Logger.Info("FirefoxScanner: Found {0} Firefox extensions for user {1}", extensionCount, profile.UserName);
        }

        /// <summary>
        /// Enumerates Firefox profile directories from profiles.ini
        /// </summary>
        /// <param name="firefoxRoot">Path to Firefox root directory</param>
        /// <returns>Enumerable of full profile directory paths</returns>
        private IEnumerable<string> EnumerateFirefoxProfiles(string firefoxRoot)
        {
            var profilesIni = Path.Combine(firefoxRoot, "profiles.ini");

            if (!File.Exists(profilesIni))
                yield break;

            string[] lines;
            try
            {
                lines = File.ReadAllLines(profilesIni);
            }
            catch (IOException ex)
            {
                Logger.Warning("FirefoxScanner: Cannot read profiles.ini: {0} - {1}", profilesIni, ex.Message);
                yield break;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Warning("FirefoxScanner: Access denied reading profiles.ini: {0} - {1}", profilesIni, ex.Message);
                yield break;
            }

            string currentProfile = null;
            string currentPath = null;
            bool isRelative = true;

            foreach (var line in lines)
            {
                var trimmed = line.Trim();

                // Each new section header closes the previous section, so its profile is emitted
                // here. The last section is handled after the loop.
                if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                {
                    // Yield previous profile before resetting
                    if (currentProfile != null && currentPath != null)
                    {
                        var profilePath = isRelative
                            ? Path.Combine(firefoxRoot, currentPath)
                            : currentPath;

                        if (Directory.Exists(profilePath))
                            yield return profilePath;
                    }

                    // Start new profile section
                    currentProfile = trimmed.Substring(1, trimmed.Length - 2);
                    // Path and IsRelative are reset for each section, so a section with no Path
                    // key is never combined with an earlier section's values.
                    currentPath = null;
                    // IsRelative defaults to true when the key is absent. Only the exact value "1"
                    // keeps it true once the key is present.
                    isRelative = true;

                    // Only process Profile* sections
                    if (!currentProfile.StartsWith("Profile", StringComparison.OrdinalIgnoreCase))
                        currentProfile = null;
                }
                else if (currentProfile != null)
                {
                    // Lines without '=' (blank lines and comments) are ignored.
                    var separatorIndex = trimmed.IndexOf('=');
                    if (separatorIndex >= 0)
                    {
                        var key = trimmed.Substring(0, separatorIndex).Trim();
                        var value = trimmed.Substring(separatorIndex + 1).Trim();

                        // Forward slashes in Path are turned into backslashes before Path.Combine.
                        if (key.Equals("Path", StringComparison.OrdinalIgnoreCase))
                            currentPath = value.Replace('/', '\\');
                        else if (key.Equals("IsRelative", StringComparison.OrdinalIgnoreCase))
                            isRelative = value == "1";
                    }
                }
            }

            // Yield last profile
            if (currentProfile != null && currentPath != null)
            {
                // Same emission rule as for the earlier sections: the section needs a Path and the
                // directory must exist.
                var profilePath = isRelative
                    ? Path.Combine(firefoxRoot, currentPath)
                    : currentPath;

                if (Directory.Exists(profilePath))
                    yield return profilePath;
            }
        }

        /// <summary>
        /// Scans extensions in a specific Firefox profile
        /// </summary>
        /// <param name="userProfile">The user's profile</param>
        /// <param name="profileDir">Path to the Firefox profile directory</param>
        /// <param name="profileName">Name of the profile</param>
        /// <returns>Collection of discovered extensions</returns>
        private IEnumerable<DiscoveredExtension> ScanFirefoxProfile(
            UserProfile userProfile,
            string profileDir,
            string profileName)
        {
            var extensionsJsonPath = Path.Combine(profileDir, "extensions.json");

            if (!File.Exists(extensionsJsonPath))
                yield break;

            var json = ReadJsonSafe(extensionsJsonPath);
            if (json == null)
                yield break;

            var addons = json["addons"] as JArray;
            if (addons == null)
                yield break;

            foreach (var addon in addons)
            {
                var addonObj = addon as JObject;
                if (addonObj == null)
                    continue;

                // Filter for type == "extension"
                var type = addonObj["type"]?.Value<string>();
                // Themes, language packs, dictionaries and other non-extension add-on types are
                // excluded.
                if (type != "extension")
                    continue;

                var id = addonObj["id"]?.Value<string>();
                if (string.IsNullOrEmpty(id))
                    continue;

                var location = addonObj["location"]?.Value<string>();
                var sourceUri = addonObj["sourceURI"]?.Value<string>();
                // -1 marks a missing signedState, so only an explicit 0 is reported as "Unsigned".
                var signedState = addonObj["signedState"]?.Value<int>() ?? -1;

                var installSource = GetFirefoxInstallSource(location, sourceUri, signedState);

                // Skip built-in/system addons (no install source)
                if (installSource == null)
                    continue;

                var version = addonObj["version"]?.Value<string>();
                // An add-on with no "active" field is reported as disabled.
                var active = addonObj["active"]?.Value<bool>() ?? false;

                // Get name from defaultLocale.name or top-level name
                var name = GetFirefoxAddonName(addonObj);

                // Build update URL for AMO-hosted extensions
                string updateUrl = null;
                // The update URL is the store root, not a per-add-on URL. It is set with the same
                // substring test GetFirefoxInstallSource uses for "AMO".
                if (sourceUri != null && sourceUri.Contains("addons.mozilla.org"))
                {
                    updateUrl = "https://addons.mozilla.org/";
                }

                yield return new DiscoveredExtension
                {
                    StoreId = id,
                    Browser = "Firefox",
                    BrowserProfile = Path.GetFileName(profileDir),
                    Version = version,
                    Name = name,
                    UpdateUrl = updateUrl,
                    InstallSource = installSource,
                    Enabled = active,
                    UserSid = userProfile.Sid,
                    UserName = userProfile.UserName
                };
            }
        }

        /// <summary>
        /// Determines the install source for a Firefox addon
        /// </summary>
        /// <param name="location">Addon location type</param>
        /// <param name="sourceUri">Source URI</param>
        /// <param name="signedState">Signed state (-1 if not present)</param>
        /// <returns>Install source string, or null if this is a built-in addon</returns>
        internal static string GetFirefoxInstallSource(string location, string sourceUri, int signedState)
        {
            // Built-in and default system addons
            if (location == "app-builtin-addons" || location == "app-system-defaults")
                return null;

            // AMO-hosted
            if (sourceUri != null && sourceUri.Contains("addons.mozilla.org"))
                return "AMO";

            // Unsigned addon
            if (signedState == 0)
                return "Unsigned";

            // Enterprise/system addons
            if (location == "app-system-addons" || location == "app-system-share")
                return "Enterprise";

            // Default fallback
            return "Sideloaded";
        }

        /// <summary>
        /// Gets the addon name from the extensions.json entry
        /// </summary>
        /// <param name="addonObj">The addon JObject from extensions.json</param>
        /// <returns>The addon name, or null if not found</returns>
        private static string GetFirefoxAddonName(JObject addonObj)
        {
            // Try defaultLocale.name first
            var defaultLocale = addonObj["defaultLocale"] as JObject;
            // An empty localized name falls through to the top-level name, which may itself be
            // null.
            var localeName = defaultLocale?["name"]?.Value<string>();
            if (!string.IsNullOrEmpty(localeName))
                return localeName;

            // Fallback to top-level name
            return addonObj["name"]?.Value<string>();
        }

        /// <summary>
        /// Safely reads and parses a JSON file
        /// </summary>
        /// <param name="path">Path to the JSON file</param>
        /// <returns>Parsed JObject, or null if file cannot be read or parsed</returns>
        private JObject ReadJsonSafe(string path)
        {
            try
            {
                var content = File.ReadAllText(path, System.Text.Encoding.UTF8);
                return JObject.Parse(content);
            }
            catch (JsonReaderException ex)
            {
                Logger.Warning("FirefoxScanner: Invalid JSON in file: {0} - {1}", path, ex.Message);
                return null;
            }
            catch (IOException ex)
            {
                Logger.Warning("FirefoxScanner: Cannot read file: {0} - {1}", path, ex.Message);
                return null;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Warning("FirefoxScanner: Access denied reading file: {0} - {1}", path, ex.Message);
                return null;
            }
        }
    }
}
