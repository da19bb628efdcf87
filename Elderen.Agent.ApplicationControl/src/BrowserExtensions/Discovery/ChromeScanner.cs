namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery
{
    /// <summary>
    /// Scanner for Google Chrome browser extensions
    /// </summary>
    public class ChromeScanner : ChromiumScannerBase
    {
        /// <summary>
        /// Gets the browser name
        /// </summary>
        public override string BrowserName => "Chrome";

        /// <summary>
        /// Gets the relative path from user profile to Chrome user data directory
        /// </summary>
        protected override string UserDataRelativePath =>
            @"AppData\Local\Google\Chrome\User Data";
    }
}
