/*
 * Mutable holder for the values read from an extension's manifest; it has no logic, so a reader
 * fills in only the properties it finds.
 */
namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Models
{
    /// <summary>
    /// Metadata read from an extension's manifest.json.
    /// </summary>
    public class ManifestData
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string UpdateUrl { get; set; }

        public int ManifestVersion { get; set; }

        public string Description { get; set; }

        public string Author { get; set; }

        public string HomepageUrl { get; set; }

        /// <summary>
        /// Nothing here sets a default, so any array or string that is never assigned stays null.
        /// </summary>
        public string[] Permissions { get; set; }

        public string[] HostPermissions { get; set; }

        public string[] OptionalPermissions { get; set; }
    }
}
