/*
 * Reads an extension's manifest.json and returns its metadata as ManifestData. It returns null
 * when the path is empty or the file is missing or over 1 MB, or when reading or parsing raises a
 * JSON reader or IO exception; other exceptions reach the caller. Names and descriptions of the
 * form __MSG_key__ are replaced by the matching message from the extension's _locales folder,
 * trying en, then en_US, then one other locale directory. Two small helpers normalise the author
 * and the three permission lists.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Models;
using Elderen.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery
{
    /// <summary>
    /// Parses browser extension manifest.json files (JSON) to extract metadata.
    /// Handles malformed JSON, missing fields, encoding issues, and __MSG_ keys.
    /// </summary>
    public static class ManifestParser
    {
        // Maximum file size to parse (1 MB). Extensions with larger manifests are rejected.
        private const long MaxManifestSizeBytes = 1048576;

        /// <summary>
        /// Parses a manifest.json file and extracts extension metadata.
        /// Returns null if the file cannot be parsed or is invalid.
        /// </summary>
        public static ManifestData Parse(string manifestPath)
        {
            if (string.IsNullOrEmpty(manifestPath))
                return null;

            try
            {
                var fileInfo = new System.IO.FileInfo(manifestPath);
                if (!fileInfo.Exists)
                    return null;

                // The limit is 1048576 bytes, and a file of exactly that size is still parsed.
                if (fileInfo.Length > MaxManifestSizeBytes)
                {
                    Logger.Warning("ManifestParser: Manifest too large ({0} bytes), skipping: {1}", fileInfo.Length, manifestPath);
                    return null;
                }

                // Reads as UTF-8, though File.ReadAllText also honours a byte order mark if one is
                // present.
                var json = File.ReadAllText(manifestPath, Encoding.UTF8);
                // JObject.Parse throws JsonReaderException for malformed text or a root that is
                // not an object, and the handler below turns that into null.
                var root = JObject.Parse(json);

                string name = root["name"] != null ? (string)root["name"] : null;
                string version = root["version"] != null ? (string)root["version"] : null;
                string manifestDir = Path.GetDirectoryName(manifestPath);

                // ResolveLocalizedName returns the name unchanged unless it has the __MSG_ form,
                // so no prefix check is needed here.
                if (!string.IsNullOrEmpty(name))
                {
                    name = ResolveLocalizedName(manifestDir, name);
                }

                // Defaults to 2 when the property is absent.
                int manifestVersion = root["manifest_version"] != null ? (int)root["manifest_version"] : 2;
                string updateUrl = root["update_url"] != null ? (string)root["update_url"] : null;
                string description = root["description"] != null ? (string)root["description"] : null;

                // The description is resolved only when it has the full __MSG_...__ form;
                // ResolveLocalizedName repeats the same check.
                if (description != null && description.StartsWith("__MSG_") && description.EndsWith("__"))
                {
                    description = ResolveLocalizedName(manifestDir, description);
                }

                string author = GetAuthor(root);
                string homepageUrl = root["homepage_url"] != null ? (string)root["homepage_url"] : null;
                string[] permissions = GetStringArray(root, "permissions");
                string[] hostPermissions = GetStringArray(root, "host_permissions");
                string[] optionalPermissions = GetStringArray(root, "optional_permissions");

                return new ManifestData
                {
                    Name = name,
                    Version = version,
                    UpdateUrl = updateUrl,
                    ManifestVersion = manifestVersion,
                    Description = description,
                    Author = author,
                    HomepageUrl = homepageUrl,
                    Permissions = permissions,
                    HostPermissions = hostPermissions,
                    OptionalPermissions = optionalPermissions
                };
            }
            catch (JsonReaderException ex)
            {
                Logger.Exception(ex, "ManifestParser: Corrupt manifest JSON: {0}", manifestPath);
                return null;
            }
            catch (IOException ex)
            {
                Logger.Exception(ex, "ManifestParser: Cannot read manifest: {0}", manifestPath);
                return null;
            }
        }

        /// <summary>
        /// Resolves a __MSG_ i18n name/description by reading the locale messages.json file.
        /// Tries the 'en' and 'en_US' locales, then the first available locale, then returns the raw key.
        /// </summary>
        internal static string ResolveLocalizedName(string extensionVersionDir, string name)
        {
            // Both the prefix and the suffix are required, so a string that starts with __MSG_ but
            // lacks the trailing __ passes through unchanged.
            if (!name.StartsWith("__MSG_") || !name.EndsWith("__"))
                return name;

            // Strips the 6-character prefix and the 2-character suffix; for example,
            // __MSG_appName__ is 15 characters, so Substring(6, 7) gives appName.
            var messageKey = name.Substring(6, name.Length - 8);
            var localesDir = Path.Combine(extensionVersionDir, "_locales");

            // Without a _locales folder, the raw __MSG_ string is returned as the name.
            if (!Directory.Exists(localesDir))
                return name;

            // The explicit locales are tried in this order, and the first message found wins.
            var localesToTry = new[] { "en", "en_US" };
            foreach (var locale in localesToTry)
            {
                var messagesPath = Path.Combine(localesDir, locale, "messages.json");
                if (File.Exists(messagesPath))
                {
                    try
                    {
                        // An IO error while reading this file is not caught here and propagates
                        // out; when called from Parse, it makes the whole manifest result null.
                        var json = File.ReadAllText(messagesPath, Encoding.UTF8);
                        var messages = JObject.Parse(json);
                        foreach (var prop in messages.Properties())
                        {
                            // Keys match case-insensitively, so appName also matches an entry
                            // named APPNAME.
                            if (prop.Name.Equals(messageKey, StringComparison.OrdinalIgnoreCase))
                            {
                                var entry = prop.Value as JObject;
                                if (entry != null)
                                {
                                    // An entry that is not an object or that has no message field
                                    // is ignored, and the search continues.
                                    string value = entry["message"] != null
                                        ? (string)entry["message"]
                                        : null;
                                    if (value != null)
                                        return value;
                                }
                            }
                        }
                    }
                    catch (JsonReaderException)
                    {
                        // Skip this locale, try next
                    }
                }
            }

            // Fallback: try any locale directory
            try
            {
                // GetDirectories does not guarantee an order, so which locale serves as the
                // fallback is unspecified, and it may be en or en_US again.
                var localeDir = Directory.GetDirectories(localesDir).FirstOrDefault();
                if (localeDir != null)
                {
                    var fallbackPath = Path.Combine(localeDir, "messages.json");
                    if (File.Exists(fallbackPath))
                    {
                        var json = File.ReadAllText(fallbackPath, Encoding.UTF8);
                        var messages = JObject.Parse(json);
                        foreach (var prop in messages.Properties())
                        {
                            if (prop.Name.Equals(messageKey, StringComparison.OrdinalIgnoreCase))
                            {
                                var entry = prop.Value as JObject;
                                if (entry != null)
                                {
                                    string value = entry["message"] != null
                                        ? (string)entry["message"]
                                        : null;
                                    if (value != null)
                                        return value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the fallback, including malformed JSON, is logged here, and the
                // raw name is then returned.
                Logger.Warning("ManifestParser: Failed to resolve localized name from fallback locale: {0}", ex.Message);
            }

            return name;
        }

        /// <summary>
        /// Extracts the author string. Handles both string and object forms.
        /// </summary>
        private static string GetAuthor(JObject root)
        {
            var authorToken = root["author"];
            if (authorToken == null)
                return null;

            // A string author is returned as is; an object author yields its email or the literal
            // Unknown; any other token type, such as an array or a number, gives null.
            if (authorToken.Type == JTokenType.String)
            {
                return (string)authorToken;
            }

            if (authorToken.Type == JTokenType.Object)
            {
                var email = authorToken["email"];
                if (email != null)
                    return (string)email;
                return "Unknown";
            }

            return null;
        }

        /// <summary>
        /// Extracts a string array from a manifest property. Returns empty array if not present.
        /// </summary>
        private static string[] GetStringArray(JObject root, string propertyName)
        {
            // A missing or non-array property gives an empty array, never null. Non-string and
            // empty entries are dropped, so ["tabs", 3, ""] becomes ["tabs"].
            var arr = root[propertyName] as JArray;
            if (arr == null)
                return new string[0];

            return arr.Where(e => e.Type == JTokenType.String)
                      .Select(e => (string)e)
                      .Where(s => !string.IsNullOrEmpty(s))
                      .ToArray();
        }
    }
}
