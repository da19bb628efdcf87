namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Models
{
    /// <summary>
    /// One browser extension installed in one browser profile of one user.
    /// </summary>
    public class DiscoveredExtension
    {
        /// <summary>
        /// The extension's store ID (Chromium extension directory name, Firefox add-on id).
        /// </summary>
        public string StoreId { get; set; }

        /// <summary>
        /// The browser name ("Chrome", "Edge", "Firefox").
        /// </summary>
        public string Browser { get; set; }

        /// <summary>
        /// The browser profile's directory name.
        /// </summary>
        public string BrowserProfile { get; set; }

        public string Version { get; set; }

        public string Name { get; set; }

        public string UpdateUrl { get; set; }

        public int ManifestVersion { get; set; }

        /// <summary>
        /// How the extension was installed (e.g. "WebStore", "Sideloaded", "Enterprise", "AMO").
        /// </summary>
        public string InstallSource { get; set; }

        public bool Enabled { get; set; }

        public string UserSid { get; set; }

        public string UserName { get; set; }

        public string ManifestPath { get; set; }
    }
}
