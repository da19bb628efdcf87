namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Models
{
    /// <summary>
    /// A Chromium browser profile inside a user data directory (e.g. "Default", "Profile 1").
    /// </summary>
    public class BrowserProfile
    {
        public BrowserProfile(string directoryName, string displayName)
        {
            DirectoryName = directoryName;
            DisplayName = displayName;
        }

        /// <summary>
        /// The profile's directory name under the user data directory.
        /// </summary>
        public string DirectoryName { get; }

        /// <summary>
        /// The profile's display label from Local State.
        /// </summary>
        public string DisplayName { get; }
    }
}
