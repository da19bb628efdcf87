namespace Zendedex.Agent.Bits
{
    /// <summary>
    /// These are the settings for the BITS client. The three nullable flags are the only settable
    /// members, and null means the value has not been set.
    /// </summary>
    internal interface IBitsClientConfiguration
    {
        /// <summary>
        /// Gets the server URL.
        /// </summary>
        /// <value>The server URL.</value>
        string ServerUrl { get; }

        /// <summary>
        /// Gets the base BITS monitoring directory.
        /// </summary>
        /// <value>The base BITS monitoring directory.</value>
        string BaseBitsMonitoringDirectory { get; }

        /// <summary>
        /// Gets the default size of the maximum fragment.
        /// </summary>
        /// <value>The size of the max fragment.</value>
        uint MaximumFragmentSize { get; }

        /// <summary>
        /// Gets the seconds to wait for exclusive file access.
        /// </summary>
        /// <value>The seconds to wait for exclusive file access.</value>
        uint SecondsToWaitForExclusiveFileAccess { get; }

        /// <summary>
        /// Gets a value indicating whether to use root bits folder.
        /// </summary>
        /// <value><see langword="true" /> if [use root bits] otherwise, <see langword="false" />.</value>
        bool? UseRootBitsFolder { get; set; }

        /// <summary>
        /// Gets a value indicating whether [use file system watcher].
        /// </summary>
        /// <value><see langword="true" /> if [use file system watcher]; otherwise, <see langword="false" />.</value>
        bool? UseFileSystemWatcher { get; set; }

        /// <summary>
        /// Run the pre-checks
        /// </summary>
        bool? RunPreChecksForFiles { get; set; }
    }
}
