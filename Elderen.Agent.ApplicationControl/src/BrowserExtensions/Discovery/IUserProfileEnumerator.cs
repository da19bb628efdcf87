using System.Collections.Generic;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Models;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery
{
    /// <summary>
    /// Abstraction over Windows user profile enumeration for testability.
    /// </summary>
    public interface IUserProfileEnumerator
    {
        /// <summary>
        /// Enumerates all user profiles on the system that have browser data.
        /// Skips system accounts (S-1-5-18, S-1-5-19, S-1-5-20, S-1-5-80-*, S-1-5-82-*).
        /// </summary>
        IEnumerable<UserProfile> EnumerateProfiles();
    }
}
