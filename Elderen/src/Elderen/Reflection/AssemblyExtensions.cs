/*
 * Builds an assembly name whose version keeps only the major and minor parts.
 */
using System;
using System.Reflection;

namespace Elderen.Reflection
{
    public static class AssemblyExtensions
    {
        public static AssemblyName GenerateMajorMinorVersion(this Assembly ass)
        {
            var name = new AssemblyName(ass.FullName);
            // For example, 2.5.1234.7 becomes 2.5.0.0. The assembly itself is not changed.
            name.Version = new Version(name.Version.Major, name.Version.Minor, 0, 0);
            return name;
        }
    }
}
