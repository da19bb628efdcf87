/*
 * Declares a read-only reference made of an assembly name, a type string and a Uri.
 */
using System;

namespace Elderen.Reflection
{
	public interface ISilverlightTypeReference
	{
		string AssemblyName { get; }

		string Type { get; }

		Uri Uri { get; }
	}
}
