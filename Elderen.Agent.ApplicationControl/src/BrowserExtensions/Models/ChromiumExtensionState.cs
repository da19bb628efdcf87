namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Models
{
    /// <summary>
    /// An extension's state from extensions.settings of a Chromium (Secure) Preferences file.
    /// </summary>
    public class ChromiumExtensionState
    {
        /// <summary>
        /// The Chromium manifest location (see ChromiumManifestLocation); null when not recorded.
        /// </summary>
        public int? Location { get; set; }

        /// <summary>
        /// Whether the extension was installed from the browser's web store.
        /// </summary>
        public bool FromWebStore { get; set; }

        /// <summary>
        /// The disable reasons; null or empty when the extension is enabled.
        /// </summary>
        public int[] DisableReasons { get; set; }
    }
}
