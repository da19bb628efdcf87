// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): finds a
// cmdlet class by its Verb-Noun name, and loads module assemblies for Import-Module.

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Reflection;

namespace System.Management.Automation.StandIn
{
	internal static class CommandDiscovery
	{
		/// <summary>The commands the stand-in itself has: only those a runspace is set up with.</summary>
		private static readonly Type[] BuiltIns = { typeof(ImportModuleCommand), typeof(SetExecutionPolicyCommand) };

		/// <summary>
		/// Searches the built-ins, then the runspace's imported modules in import order, then every
		/// other assembly in the AppDomain that references this one. Throws CommandNotFoundException
		/// when none has it.
		/// </summary>
		internal static Type Find(Runspace runspace, string name)
		{
			return FindOrNull(runspace, name)
				?? throw new CommandNotFoundException("The term '" + name + "' is not recognized as the name of a cmdlet in any imported module or loaded cmdlet assembly.");
		}

		private static Type FindOrNull(Runspace runspace, string name)
		{
			var dash = name.IndexOf('-');
			if (dash <= 0 || dash == name.Length - 1)
			{
				return null;
			}
			var verb = name.Substring(0, dash);
			var noun = name.Substring(dash + 1);

			List<Assembly> modules;
			lock (runspace.Modules)
			{
				modules = runspace.Modules.ToList();
			}
			return Match(BuiltIns, verb, noun)
				?? modules.Concat(LoadedCmdletAssemblies().Except(modules))
					.Select(a => Match(PublicTypes(a), verb, noun))
					.FirstOrDefault(t => t != null);
		}

		/// <summary>
		/// A path to an assembly; else a loaded assembly of that simple name; else Name.dll or
		/// Name/Name.dll in a PSModulePath folder; else the assembly of that name beside the program.
		/// </summary>
		internal static Assembly LoadModule(string nameOrPath)
		{
			if (File.Exists(nameOrPath))
			{
				return Assembly.LoadFrom(Path.GetFullPath(nameOrPath));
			}

			var name = nameOrPath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? nameOrPath.Substring(0, nameOrPath.Length - 4) : nameOrPath;
			var loaded = AppDomain.CurrentDomain.GetAssemblies()
				.FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
			if (loaded != null)
			{
				return loaded;
			}

			var separators = new[] { ';', Path.PathSeparator };
			var folders = (Environment.GetEnvironmentVariable("PSModulePath") ?? string.Empty).Split(separators, StringSplitOptions.RemoveEmptyEntries);
			foreach (var folder in folders)
			{
				foreach (var candidate in new[] { Path.Combine(folder, name + ".dll"), Path.Combine(folder, name, name + ".dll") })
				{
					if (File.Exists(candidate))
					{
						return Assembly.LoadFrom(Path.GetFullPath(candidate));
					}
				}
			}

			try
			{
				return Assembly.Load(name);
			}
			catch (FileNotFoundException ex)
			{
				throw new FileNotFoundException("The specified module '" + nameOrPath + "' was not loaded because no valid module file was found in any module directory.", nameOrPath, ex);
			}
		}

		private static Type Match(IEnumerable<Type> types, string verb, string noun)
		{
			return types.FirstOrDefault(t => !t.IsAbstract && typeof(Cmdlet).IsAssignableFrom(t)
				&& t.GetCustomAttribute<CmdletAttribute>(false) is CmdletAttribute cmdlet
				&& string.Equals(cmdlet.VerbName, verb, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(cmdlet.NounName, noun, StringComparison.OrdinalIgnoreCase));
		}

		private static IEnumerable<Assembly> LoadedCmdletAssemblies()
		{
			var self = typeof(Cmdlet).Assembly;
			var selfName = self.GetName().Name;
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a != self && !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == selfName));
		}

		/// <summary>The types that load; an assembly whose dependencies are missing gives what it can.</summary>
		private static IEnumerable<Type> PublicTypes(Assembly assembly)
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				types = ex.Types;
			}
			catch (Exception)
			{
				types = Type.EmptyTypes;
			}
			return types.Where(t => t != null && t.IsPublic);
		}
	}
}
