/*
 * Contract for a named handler that resolves an assembly name, optionally reflection-only.
 */
using System.Reflection;

namespace Zendedex.Reflection
{
	public interface IAssemblyResolveHandler
	{
		string Name { get; }
		Assembly Resolve(AssemblyName name, bool reflectionOnly);
	}
}
