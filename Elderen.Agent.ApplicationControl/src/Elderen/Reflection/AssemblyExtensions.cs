using System;
using System.Reflection;

namespace Elderen.Reflection
{
	/// <summary>
	/// Extension methods for <see cref="Assembly"/>.
	/// </summary>
	public static class AssemblyExtensions
	{
		/// <summary>
		/// Generate an <see cref="AssemblyName"/> with <see cref="Version"/> set to <see cref="AssemblyName.Version"/>.Major/<see cref="AssemblyName.Version"/>.Minor/0/0.
		/// </summary>
		/// <param name="ass">the source <see cref="Assembly"/>.</param>
		/// <returns>a <see cref="AssemblyName"/> for an assembly with just the Major and Minor versions set.</returns>
		public static AssemblyName GenerateMajorMinorVersion(this Assembly ass)
		{
			AssemblyName n = new AssemblyName(ass.FullName);
			n.Version = new Version(n.Version.Major, n.Version.Minor, 0, 0);
			return n;
		}
	}
}
