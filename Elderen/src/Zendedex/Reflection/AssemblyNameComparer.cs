using System;
using System.Reflection;

namespace Zendedex.Reflection
{
    /// <summary>
    /// Compares assembly names.
    /// </summary>
    public sealed class AssemblyNameComparer : IAssemblyValueComparer<AssemblyName>
    {
        /// <summary>
        /// Gets the default version comparer, which allows versions that are newer, unless they have a different major number.
        /// </summary>
        /// <remarks>
        /// This is the comparer used by the native .NET runtime.
        /// </remarks>
        public static AssemblyNameComparer Default { get; } = new AssemblyNameComparer(AssemblyVersionComparer.AllowNewerOrSameMajor);

        /// <summary>
        /// Gets an assembly name comparer that ignores versions in assembly names.
        /// </summary>
        public static AssemblyNameComparer IgnoreVersion { get; } = new AssemblyNameComparer(AssemblyVersionComparer.Ignore);

        /// <summary>
        /// Gets the version comparer.
        /// </summary>
        public IAssemblyValueComparer<Version> VersionComparer { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyNameComparer"/>.
        /// </summary>
        /// <param name="versionComparer">The version comparer to be applied.  If not specified the the default is used.</param>
        public AssemblyNameComparer(IAssemblyValueComparer<Version> versionComparer)
		{
            // A null comparer falls back to allowing newer versions that share the major number.
            VersionComparer = versionComparer ?? AssemblyVersionComparer.AllowNewerOrSameMajor;
		}

        #region IAssemblyValueComparer<AssemblyName> Implementation

        /// <inheritdoc/>
        /// <remarks>
        /// Case-insensitive tests are performed for the assembly names and culture names.
        /// </remarks>
        public bool IsMatch(AssemblyName requested, AssemblyName check)
        {
            // Unlike the token and version comparers, a null name on either side never matches.
            if (requested == null || check == null)
                return false;

            if (!StringComparer.OrdinalIgnoreCase.Equals(requested.Name, check.Name))
                return false;

            // If either side gives no culture, the culture is treated as a wildcard; otherwise the
            // culture names must be equal.
            if (requested.CultureInfo != null && check.CultureInfo != null && requested.CultureInfo.Name != check.CultureInfo.Name)
                return false;

            // An architecture of None on either side is treated as a wildcard.
            if (requested.ProcessorArchitecture != ProcessorArchitecture.None && check.ProcessorArchitecture != ProcessorArchitecture.None && requested.ProcessorArchitecture != check.ProcessorArchitecture)
                return false;

            if (!AssemblyPublicKeyTokenComparer.Default.IsMatch(requested.GetPublicKeyToken(), check.GetPublicKeyToken()))
                return false;

            if (!VersionComparer.IsMatch(requested.Version, check.Version))
                return false;

            return true;
        }

        #endregion
    }
}
