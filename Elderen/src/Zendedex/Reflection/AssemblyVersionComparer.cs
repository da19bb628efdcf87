using System;

namespace Zendedex.Reflection
{
    /// <summary>
    /// Compares assembly versions.
    /// </summary>
    public sealed class AssemblyVersionComparer : IAssemblyValueComparer<Version>
    {
        /// <summary>
        /// Gets the default assembl version comparer which accepts the requested or a newer version if it has the same major number.
        /// </summary>
        /// <remarks>
        /// This is the comparer used by the native .NET runtime.
        /// </remarks>
        public static AssemblyVersionComparer AllowNewerOrSameMajor { get; } = new AssemblyVersionComparer(checkMajor: true, checkMinor: false, allowNewer: true);

        /// <summary>
        /// Gets an assembly version comparer which completely ignores versions.
        /// </summary>
        public static AssemblyVersionComparer Ignore { get; } = new AssemblyVersionComparer(checkMajor: false, checkMinor: false, allowNewer: true);

        /// <summary>
        /// Gets whether the major version number is checked.
        /// </summary>
        public bool CheckMajor { get; }

        /// <summary>
        /// Gets whether the minor version number is checked.
        /// </summary>
        public bool CheckMinor { get; }

        /// <summary>
        /// Gets whether newer versions are allowed.
        /// </summary>
        public bool AllowNewer { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyVersionComparer"/>.
        /// </summary>
        /// <param name="checkMajor">Whether the major version number is checked.</param>
        /// <param name="checkMinor">Whether the minor version number is checked.</param>
        /// <param name="allowNewer">Whether newer versions are allowed.</param>
        public AssemblyVersionComparer(bool checkMajor, bool checkMinor, bool allowNewer)
        {
            CheckMajor = checkMajor;
            CheckMinor = checkMinor;
            AllowNewer = allowNewer;
        }

        #region IAssemblyValueComparer<Version> Implementation

        /// <inheritdoc/>
        public bool IsMatch(Version requested, Version check)
        {
            // If no version is requested, any candidate is accepted, including one that has no
            // version.
            if (requested == null)
                return true;
            if (check == null)
                return false;

            // This compares all four version parts. For example, with AllowNewer false, a
            // requested 1.2 rejects 1.3 but accepts 1.1.
            if (AllowNewer == false && check > requested)
                return false;

            // When newer versions are allowed and the major number is checked, an older version
            // is rejected; for example, a requested 1.2 rejects 1.1.
            if (AllowNewer && CheckMajor && check < requested)
                return false;

            // Even when newer versions are allowed, a different major number is rejected; for
            // example, a requested 1.2 accepts 1.9 but rejects 2.0.
            if (CheckMajor && check.Major != requested.Major)
                return false;
            if (CheckMinor && check.Minor != requested.Minor)
                return false;

            return true;
        }

        #endregion
    }
}
