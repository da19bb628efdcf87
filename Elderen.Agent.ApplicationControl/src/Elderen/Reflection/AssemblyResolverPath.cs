using System;
using System.Text.RegularExpressions;

namespace Elderen.Reflection
{
	/// <summary>
	/// An <c>assemblyBinding</c> replacer.
	/// </summary>
	public class AssemblyResolverPath
	{
		/// <summary>
		/// A String representing the name of an assembly.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// A String representing the folder to search.
		/// </summary>
		public string Path { get; set; }
		/// <summary>
		/// An Integer representing priority of application.
		/// </summary>
		public int Priority { get; set; }
		/// <summary>
		/// A <see cref="Regex"/> the assembly name must match.
		/// </summary>
		public Regex Match { get; set; }
	}
}
