using System.Collections.Generic;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Models;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery
{
    /// <summary>
    /// Scanner interface for discovering browser extensions for a specific user profile.
    /// </summary>
    public interface IBrowserScanner
    {
        /// <summary>
        /// Gets the browser name this scanner handles (e.g. "Chrome", "Edge", "Firefox").
        /// </summary>
        string BrowserName { get; }

        /// <summary>
        /// Scans the specified user profile for browser extensions.
        /// </summary>
        IEnumerable<DiscoveredExtension> ScanExtensions(UserProfile profile);
    }
}
