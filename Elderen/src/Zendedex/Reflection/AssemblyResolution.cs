/*
 * Hooks an AppDomain's assembly, reflection-only and type resolve events to one routine. That
 * routine tries the registered handlers in order and takes the first non-null result, then falls
 * back to searching the domain's already loaded assemblies with a name comparer. Exceptions from
 * the handlers and from the search are swallowed, so a failed resolution returns null to the
 * runtime.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zendedex.Reflection
{
    public static class AssemblyResolution
    {
        /// <summary>
        /// Returns the first match in enumeration order, or null; an exception while enumerating or
        /// comparing ends the search with null.
        /// </summary>
        public static Assembly FindLoadedAssembly(AssemblyName name, IAssemblyValueComparer<AssemblyName> comparer, IEnumerable<Assembly> assemblies)
        {
            Assembly assembly = null;
            try
            {
                foreach (Assembly assembly2 in assemblies)
                {
                    if (comparer.IsMatch(name, assembly2.GetName()))
                    {
                        assembly = assembly2;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return assembly;
        }

        private static Assembly AssemblyResolve(AssemblyName name, bool reflectionOnly, IEnumerable<IAssemblyResolveHandler> resolveHandlers, AppDomain domain)
        {
            Assembly assembly = null;
            // A handler that throws is skipped and the next one is tried.
            foreach (IAssemblyResolveHandler assemblyResolveHandler in resolveHandlers)
            {
                try
                {
                    string name2 = assemblyResolveHandler.Name;
                    assembly = assemblyResolveHandler.Resolve(name, reflectionOnly);
                    if (assembly != null)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            // Reflection-only lookups use AssemblyNameComparer.IgnoreVersion, and normal loads use
            // AssemblyNameComparer.Default.
            IAssemblyValueComparer<AssemblyName> comparer = (reflectionOnly ? AssemblyNameComparer.IgnoreVersion : AssemblyNameComparer.Default);
            if (assembly == null)
            {
                // Searches only the assemblies of the matching load context.
                Assembly[] assemblies = reflectionOnly ? domain.ReflectionOnlyGetAssemblies() : domain.GetAssemblies();
                assembly = AssemblyResolution.FindLoadedAssembly(name, comparer, assemblies);
            }
            return assembly;
        }

        private static Assembly TypeAssemblyResolve(string name, IEnumerable<IAssemblyResolveHandler> resolveHandlers, AppDomain domain)
        {
            // Splits an assembly-qualified type name at its first comma and treats the rest as the
            // assembly name; a name with no comma returns null.
            string[] array = name.Split(new char[] { ',' }, 2);
            if (array.Length < 2)
            {
                return null;
            }
            // Type resolution always takes the normal, non-reflection-only path.
            return AssemblyResolve(new AssemblyName(array[1]), false, resolveHandlers, domain);
        }

        /// <summary>
        /// A null domain means the current domain. Each call adds another set of handlers, so
        /// calling twice registers twice. The handler sequence is captured and enumerated again on
        /// every event.
        /// </summary>
        public static void Initialize(AppDomain domain, IEnumerable<IAssemblyResolveHandler> resolveHandlers)
        {
            if (resolveHandlers == null)
            {
                throw new ArgumentNullException("resolveHandlers");
            }
            if (domain == null)
            {
                domain = AppDomain.CurrentDomain;
            }
            domain.AssemblyResolve += (s, e) => AssemblyResolve(new AssemblyName(e.Name), false, resolveHandlers, domain);
            domain.ReflectionOnlyAssemblyResolve += (s, e) => AssemblyResolve(new AssemblyName(e.Name), true, resolveHandlers, domain);
            domain.TypeResolve += (s, e) => TypeAssemblyResolve(e.Name, resolveHandlers, domain);
        }
    }
}
