using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Models;
using Elderen.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery
{
    /// <summary>
    /// Base class for Chromium-based browser scanners (Chrome and Edge)
    /// </summary>
    public abstract class ChromiumScannerBase : IBrowserScanner
    {
        /// <summary>
        /// Gets the browser name for this scanner
        /// </summary>
        public abstract string BrowserName { get; }

        /// <summary>
        /// Gets the relative path from user profile to the browser user data directory
        /// </summary>
        protected abstract string UserDataRelativePath { get; }

        /// <summary>
        /// Scans for installed Chromium browser extensions for a specific user
        /// </summary>
        /// <param name="profile">The user profile to scan</param>
        /// <returns>Collection of discovered browser extensions</returns>
        public IEnumerable<DiscoveredExtension> ScanExtensions(UserProfile profile)
        {
            // Iterator method, so this check only runs when enumeration starts, not when
            // ScanExtensions is called.
            if (profile == null)
                throw new ArgumentNullException(nameof(profile));

            var userDataPath = Path.Combine(profile.ProfilePath, UserDataRelativePath);

            if (!Directory.Exists(userDataPath))
            {
                Logger.Info("ChromiumScannerBase: {0} user data directory not found for user {1}: {2}", BrowserName, profile.UserName, userDataPath);
                yield break;
            }

            Logger.Info("ChromiumScannerBase: Scanning {0} extensions for user {1} at {2}", BrowserName, profile.UserName, userDataPath);

            // Profiles come from Local State when it has an info_cache; otherwise only the Default
            // directory is scanned.
            var profiles = EnumerateProfiles(userDataPath);
            var extensionCount = 0;

            foreach (var browserProfile in profiles)
            {
                var profilePath = Path.Combine(userDataPath, browserProfile.DirectoryName);
                // Extension states are keyed by extension ID and compared case-insensitively. A
                // missing or unreadable file yields an empty dictionary, never null.
                var extensionStates = GetExtensionStates(userDataPath, browserProfile.DirectoryName);

                foreach (var extension in ScanProfileExtensions(profile, browserProfile, profilePath, extensionStates))
                {
                    extensionCount++;
                    yield return extension;
                }
            }

            // The count is logged only if the caller enumerates to the end; a consumer that stops
            // early skips this line.
            Logger.Info("ChromiumScannerBase: Found {0} {1} extensions for user {2}", extensionCount, BrowserName, profile.UserName);
        }

        /// <summary>
        /// Enumerates Chromium browser profiles from the Local State file
        /// </summary>
        /// <param name="userDataPath">Path to the browser user data directory</param>
        /// <returns>Enumerable of browser profiles</returns>
        private IEnumerable<BrowserProfile> EnumerateProfiles(string userDataPath)
        {
            var localStatePath = Path.Combine(userDataPath, "Local State");

            if (File.Exists(localStatePath))
            {
                var localState = ReadJsonSafe(localStatePath);
                // A Local State that is missing, unreadable, invalid JSON or has no
                // profile.info_cache object falls through to the Default-directory fallback below.
                var infoCache = localState?["profile"]?["info_cache"] as JObject;

                if (infoCache != null)
                {
                    foreach (var prop in infoCache.Properties())
                    {
                        var profileInfo = prop.Value as JObject;

                        // Skip ephemeral guest profiles
                        if (profileInfo?["is_ephemeral"]?.Value<bool>() == true)
                            continue;

                        // The info_cache key is the profile directory name (for example "Default"
                        // or "Profile 1"), while "name" is only the display label.
                        var dirName = prop.Name;
                        var profileDir = Path.Combine(userDataPath, dirName);

                        // Profiles listed in Local State whose directory has been deleted are
                        // skipped silently.
                        if (!Directory.Exists(profileDir))
                            continue;

                        var displayName = profileInfo?["name"]?.Value<string>() ?? dirName;
                        yield return new BrowserProfile(dirName, displayName);
                    }
                    // Once info_cache is found, the Default fallback is not used, even if every
                    // entry was skipped.
                    yield break;
                }
            }

            // Fallback: use the Default profile directory if present
            var defaultDir = Path.Combine(userDataPath, "Default");
            if (Directory.Exists(defaultDir))
                yield return new BrowserProfile("Default", "Default");
        }

        /// <summary>
        /// Scans extensions in a specific Chromium profile
        /// </summary>
        /// <param name="userProfile">The user's profile</param>
        /// <param name="browserProfile">The browser profile</param>
        /// <param name="profilePath">Path to the browser profile directory</param>
        /// <param name="extensionStates">Extension states from Preferences file</param>
        /// <returns>Collection of discovered extensions</returns>
        private IEnumerable<DiscoveredExtension> ScanProfileExtensions(
            UserProfile userProfile,
            BrowserProfile browserProfile,
            string profilePath,
            Dictionary<string, ChromiumExtensionState> extensionStates)
        {
            var extensionsDir = Path.Combine(profilePath, "Extensions");
            if (!Directory.Exists(extensionsDir))
                yield break;

            string[] extensionDirs;
            try
            {
                // Each child directory of Extensions is one extension, named by its store ID.
                // IOException is not caught here and would escape to the enumerating caller.
                extensionDirs = Directory.GetDirectories(extensionsDir);
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Warning("ChromiumScannerBase: Cannot access extensions directory: {0} - {1}", extensionsDir, ex.Message);
                yield break;
            }

            foreach (var extDir in extensionDirs)
            {
                var extId = Path.GetFileName(extDir);

                // Find the latest version directory, compared numerically
                string[] versionDirs;
                try
                {
                    versionDirs = Directory.GetDirectories(extDir);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Logger.Warning("ChromiumScannerBase: Cannot access extension directory: {0} - {1}", extDir, ex.Message);
                    continue;
                }

                if (versionDirs.Length == 0)
                    continue;

                // Several version directories can coexist for one extension. Only the
                // highest-numbered one is reported.
                var latestVersionDir = versionDirs[0];
                var latestVersionParts = ParseVersionParts(Path.GetFileName(latestVersionDir));
                for (var i = 1; i < versionDirs.Length; i++)
                {
                    var candidateParts = ParseVersionParts(Path.GetFileName(versionDirs[i]));
                    // Only a strictly greater version replaces the current one, so on ties the
                    // first directory returned wins. Numeric comparison makes "10.0" beat "9.0",
                    // which an ordinal string compare would not.
                    if (CompareVersionParts(candidateParts, latestVersionParts) > 0)
                    {
                        latestVersionDir = versionDirs[i];
                        latestVersionParts = candidateParts;
                    }
                }

                var manifestPath = Path.Combine(latestVersionDir, "manifest.json");
                if (!File.Exists(manifestPath))
                    continue;

                // A manifest that ManifestParser cannot parse drops the extension from the
                // inventory rather than reporting it with empty fields.
                var manifest = ManifestParser.Parse(manifestPath);
                if (manifest == null)
                    continue;

                // Get extension state from Preferences
                extensionStates.TryGetValue(extId, out var state);

                // If the extension has no entry in the preferences, location is null and the
                // source becomes "Unknown", not null, so it is still reported.
                var installSource = GetChromiumInstallSource(state?.Location, state?.FromWebStore ?? false);

                // Skip component extensions (no install source)
                if (installSource == null)
                    continue;

                // Enabled is true when there are no preferences entry and no disable reasons, and
                // false when at least one disable reason is present.
                yield return new DiscoveredExtension
                {
                    StoreId = extId,
                    Browser = BrowserName,
                    BrowserProfile = browserProfile.DirectoryName,
                    Version = manifest.Version,
                    Name = manifest.Name,
                    UpdateUrl = manifest.UpdateUrl,
                    ManifestVersion = manifest.ManifestVersion,
                    InstallSource = installSource,
                    Enabled = state == null || state.DisableReasons == null || state.DisableReasons.Length == 0,
                    UserSid = userProfile.Sid,
                    UserName = userProfile.UserName,
                    ManifestPath = manifestPath
                };
            }
        }

        /// <summary>
        /// Gets extension states from the browser's preferences.
        /// Derived classes can override to support different preferences file locations.
        /// </summary>
        /// <param name="userDataRoot">Path to the browser user data root</param>
        /// <param name="browserProfileDir">Profile directory name</param>
        /// <returns>Dictionary of extension states keyed by extension ID</returns>
        protected virtual Dictionary<string, ChromiumExtensionState> GetExtensionStates(
            string userDataRoot,
            string browserProfileDir)
        {
            return ParseSecurePreferences(userDataRoot, browserProfileDir);
        }

        /// <summary>
        /// Parses the Secure Preferences file (immutable, tamper-resistant)
        /// </summary>
        /// <param name="userDataRoot">Path to the browser user data root</param>
        /// <param name="browserProfileDir">Profile directory name</param>
        /// <returns>Dictionary of extension states keyed by extension ID</returns>
        protected Dictionary<string, ChromiumExtensionState> ParseSecurePreferences(
            string userDataRoot,
            string browserProfileDir)
        {
            var securePrefsPath = Path.Combine(userDataRoot, browserProfileDir, "Secure Preferences");
            return ParsePreferencesFileInternal(securePrefsPath);
        }

        /// <summary>
        /// Parses the Preferences file (mutable, may contain user overrides)
        /// </summary>
        /// <param name="userDataRoot">Path to the browser user data root</param>
        /// <param name="browserProfileDir">Profile directory name</param>
        /// <returns>Dictionary of extension states keyed by extension ID</returns>
        protected Dictionary<string, ChromiumExtensionState> ParsePreferencesFile(
            string userDataRoot,
            string browserProfileDir)
        {
            var prefsPath = Path.Combine(userDataRoot, browserProfileDir, "Preferences");
            return ParsePreferencesFileInternal(prefsPath);
        }

        private Dictionary<string, ChromiumExtensionState> ParsePreferencesFileInternal(string filePath)
        {
            // Case-insensitive keys let the lookup by extension directory name match regardless of
            // casing.
            var result = new Dictionary<string, ChromiumExtensionState>(StringComparer.OrdinalIgnoreCase);

            if (!File.Exists(filePath))
                return result;

            var prefs = ReadJsonSafe(filePath);
            if (prefs == null)
                return result;

            // Chromium stores per-extension state under extensions.settings, keyed by extension
            // ID.
            var extensions = prefs["extensions"] as JObject;
            var settings = extensions?["settings"] as JObject;
            if (settings == null)
                return result;

            foreach (var prop in settings.Properties())
            {
                // Entries whose value is not an object are ignored and do not appear in the
                // result.
                var extData = prop.Value as JObject;
                if (extData != null)
                {
                    var state = new ChromiumExtensionState();

                    if (extData["location"] != null)
                        state.Location = extData["location"].Value<int>();

                    if (extData["from_webstore"] != null)
                        state.FromWebStore = extData["from_webstore"].Value<bool>();

                    var drToken = extData["disable_reasons"];
                    if (drToken != null)
                    {
                        // disable_reasons is accepted either as a single integer or as an array.
                        // Non-integer array elements are dropped, so an array with only such
                        // elements gives an empty array, which counts as enabled.
                        if (drToken.Type == JTokenType.Integer)
                            state.DisableReasons = new[] { drToken.Value<int>() };
                        else if (drToken.Type == JTokenType.Array)
                            state.DisableReasons = ((JArray)drToken)
                                .Where(e => e.Type == JTokenType.Integer)
                                .Select(e => e.Value<int>())
                                .ToArray();
                    }

                    // The indexer is used instead of Add, so a second key that differs only by
                    // case overwrites the first instead of throwing.
                    result[prop.Name] = state;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines the install source based on extension location and webstore origin
        /// </summary>
        /// <param name="location">Extension location type</param>
        /// <param name="fromWebStore">Whether installed from Chrome Web Store</param>
        /// <returns>Install source string, or null if this is a component extension</returns>
        public static string GetChromiumInstallSource(int? location, bool fromWebStore)
        {
            // "Unknown" (not null) keeps extensions with no recorded location in the inventory.
            // Only component locations return null and are excluded.
            if (location == null)
                return "Unknown";

            switch (location.Value)
            {
                case 5:  // COMPONENT
                case 10: // COMPONENT_FROM_WEBSTORE
                    return null;
                case 4:  // UNPACKED
                case 8: // EXTERNAL_COMPONENT_UNPACKED
                    return "DevMode";
                case 7:  // EXTERNAL_POLICY
                case 9: // EXTERNAL_POLICY_DOWNLOAD
                    return "Enterprise";
                case 1:  // INTERNAL
                case 6: // EXTERNAL_COMPONENT
                    // INTERNAL and EXTERNAL_COMPONENT mean a store install only when from_webstore
                    // is set; otherwise they count as sideloaded.
                    return fromWebStore ? "WebStore" : "Sideloaded";
                case 2:  // EXTERNAL_PREF
                case 3: // EXTERNAL_REGISTRY
                    return "Sideloaded";
                // Location values not listed here are still reported, as "Unknown".
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Parses a version directory name into numeric components.
        /// Chromium version dirs follow W.X.Y.Z_R format (e.g. "1.2.3.4_0"); the
        /// trailing _R revision suffix is stripped before splitting.
        /// </summary>
        /// <param name="dirName">Version directory name</param>
        /// <returns>Numeric version components</returns>
        private static int[] ParseVersionParts(string dirName)
        {
            // Strip Chromium's trailing _N revision suffix (e.g. "1.2.3.4_0" → "1.2.3.4")
            var underscoreIndex = dirName.IndexOf('_');
            // Only the first underscore counts, so everything after it is dropped.
            if (underscoreIndex >= 0)
                dirName = dirName.Substring(0, underscoreIndex);

            var segments = dirName.Split('.');
            var parts = new int[segments.Length];
            for (var i = 0; i < segments.Length; i++)
                parts[i] = int.TryParse(segments[i], out var n) ? n : 0;
            return parts;
        }

        /// <summary>
        /// Compares two version component arrays component-by-component.
        /// Shorter arrays are padded with 0, so (1,0) == (1,0,0).
        /// </summary>
        /// <param name="a">Left operand components</param>
        /// <param name="b">Right operand components</param>
        /// <returns>Positive if a > b, negative if a &lt; b, zero if equal</returns>
        private static int CompareVersionParts(int[] a, int[] b)
        {
            // Worked example: (1,2) vs (1,2,0,1) pads to (1,2,0,0) and returns -1.
            var length = Math.Max(a.Length, b.Length);
            for (var i = 0; i < length; i++)
            {
                var av = i < a.Length ? a[i] : 0;
                var bv = i < b.Length ? b[i] : 0;
                if (av != bv)
                    return av - bv;
            }
            return 0;
        }

        /// <summary>
        /// Safely reads and parses a JSON file
        /// </summary>
        /// <param name="path">Path to the JSON file</param>
        /// <returns>Parsed JObject, or null if file cannot be read or parsed</returns>
        protected JObject ReadJsonSafe(string path)
        {
            try
            {
                // Other exception types, such as an empty path or an out-of-memory error, are not
                // caught and propagate.
                var content = File.ReadAllText(path, System.Text.Encoding.UTF8);
                return JObject.Parse(content);
            }
            catch (JsonReaderException ex)
            {
                Logger.Warning("ChromiumScannerBase: Invalid JSON in file: {0} - {1}", path, ex.Message);
                return null;
            }
            catch (IOException ex)
            {
                Logger.Warning("ChromiumScannerBase: Cannot read file: {0} - {1}", path, ex.Message);
                return null;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Warning("ChromiumScannerBase: Access denied reading file: {0} - {1}", path, ex.Message);
                return null;
            }
        }
    }
}
