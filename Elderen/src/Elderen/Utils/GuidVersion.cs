namespace Elderen.Utils
{
    /// <summary>
    /// Version values read by GetVersion from the top nibble of the version field; Create always
    /// makes NameBasedSha1.
    /// </summary>
    public enum GuidVersion
    {
        /// <summary>
        /// The version number of the <see cref="T:System.Guid"/> could not be determined.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// A time-based Guid, using the MAC address of the computer to initialize
        /// the initial state.
        /// </summary>
        TimeBased = 1,

        /// <summary>
        /// Used by DCE 1.1. This allows UIDs to be generated within a local domain.
        /// </summary>
        DCESecurity = 2,

        /// <summary>
        /// A name-based Guid, using MD5 hashing.
        /// </summary>
        NameBasedMd5 = 3,

        /// <summary>
        /// A new random Guid has been created.
        /// </summary>
        Random = 4,

        /// <summary>
        /// A name-based Guid, using SHA-1 hashing.
        /// </summary>
        NameBasedSha1 = 5
    }
}
