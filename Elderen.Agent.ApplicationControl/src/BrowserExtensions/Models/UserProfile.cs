namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Models
{
    /// <summary>
    /// A Windows user profile (one HKLM ProfileList entry) whose browser data is scanned.
    /// </summary>
    public class UserProfile
    {
        public UserProfile(string sid, string userName, string profilePath)
        {
            Sid = sid;
            UserName = userName;
            ProfilePath = profilePath;
        }

        /// <summary>
        /// The user's SID, as named by the ProfileList subkey.
        /// </summary>
        public string Sid { get; }

        /// <summary>
        /// The last folder name of the profile path.
        /// </summary>
        public string UserName { get; }

        /// <summary>
        /// The profile folder (ProfileImagePath).
        /// </summary>
        public string ProfilePath { get; }
    }
}
