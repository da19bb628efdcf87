namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Constants
{
    /// <summary>
    /// Determines the browser extension source from the updateUrl field in the manifest.
    /// </summary>
    public static class SourceResolver
    {
        public const string Chrome = "Chrome";
        public const string Edge = "Edge";
        public const string Firefox = "Firefox";
        public const string Unknown = "Unknown";

        /// <summary>
        /// Resolves the source store based on the updateUrl in the extension manifest.
        /// </summary>
        public static string Resolve(string updateUrl)
        {
            // Null or empty updateUrl values, such as unpacked or side-loaded extensions, resolve
            // to Unknown.
            if (string.IsNullOrEmpty(updateUrl))
                return Unknown;

            // Matching is a case-insensitive substring test, checked in order, so the first
            // matching host decides the store.
            if (updateUrl.IndexOf("clients2.google.com", System.StringComparison.OrdinalIgnoreCase) >= 0)
                return Chrome;

            if (updateUrl.IndexOf("edge.microsoft.com", System.StringComparison.OrdinalIgnoreCase) >= 0)
                return Edge;

            if (updateUrl.IndexOf("addons.mozilla.org", System.StringComparison.OrdinalIgnoreCase) >= 0)
                return Firefox;

            return Unknown;
        }
    }
}
