// Stand-in host for Windows PowerShell (not the real thing): loads a module assembly, finds the
// cmdlet named Verb-Noun in it (or in the cmdlet assemblies it loads), binds the command-line
// arguments and runs it, printing what it writes. Binding and running are the stand-in
// System.Management.Automation's, shared with PowerShell.Invoke.
//
//   mono pshost.exe <module.dll> <Verb-Noun> [-Name value | -Name:value | -Switch | value]...
//
// Array parameters take comma-separated values. Output goes to stdout; WARNING:, ERROR: and (with
// -Verbose) DETAIL: lines to stderr. Exit code 0; 1 on a terminating error; 2 on a usage, binding,
// module-load or command-not-found error.

using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Management.Automation.StandIn;
using System.Reflection;

namespace PSHost
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			Environment.Exit(Run(args));
			return 0;
		}

		private static int Run(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: mono pshost.exe <module.dll> <Verb-Noun> [-Name value | -Name:value | -Switch | value]...");
				return 2;
			}

			CommandProcessor processor;
			try
			{
				var module = CommandDiscovery.LoadModule(args[0]);
				var moduleFolder = Path.GetDirectoryName(module.Location);
				AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => ResolveFrom(moduleFolder, e.Name);

				var runspace = RunspaceFactory.CreateRunspace(RunspaceConfiguration.Create());
				runspace.Open();
				runspace.Modules.Add(module);

				var cmdletType = CommandDiscovery.Find(runspace, args[1]);
				var arguments = ParameterBinder.ParseCommandLine(cmdletType, args.Skip(2).ToList());
				// -Verbose (no value: on) or -Verbose:value.
				var verbose = arguments.Any(a => string.Equals(a.Name, "Verbose", StringComparison.OrdinalIgnoreCase)
					&& (a.Value == CommandArgument.NoValue || (bool)ParameterBinder.Convert(a.Value, typeof(bool))));
				processor = new CommandProcessor(cmdletType, arguments, runspace, new ConsoleSink(verbose));
			}
			catch (Exception ex)
			{
				WriteError(ex);
				return 2;
			}

			// No Ctrl+C handler: on Mono, Console.CancelKeyPress takes over the terminal and clears it.
			try
			{
				processor.Run();
				return 0;
			}
			catch (Exception ex)
			{
				WriteError(ex);
				return ex is ParameterBindingError ? 2 : 1;
			}
			finally
			{
				Console.Out.Flush();
			}
		}

		private static Assembly ResolveFrom(string folder, string fullName)
		{
			var name = new AssemblyName(fullName).Name;
			foreach (var extension in new[] { ".dll", ".exe" })
			{
				var path = Path.Combine(folder, name + extension);
				if (File.Exists(path))
				{
					return Assembly.LoadFrom(path);
				}
			}
			return null;
		}

		/// <summary>The message, then each inner exception's type and message.</summary>
		private static void WriteError(Exception ex)
		{
			while (ex is TargetInvocationException && ex.InnerException != null)
			{
				ex = ex.InnerException;
			}
			Console.Error.WriteLine("ERROR: " + ex.Message);
			for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
			{
				Console.Error.WriteLine("  ---> " + inner.GetType().FullName + ": " + inner.Message);
			}
			if (Environment.GetEnvironmentVariable("PSHOST_STACK") == "1")
			{
				Console.Error.WriteLine(ex);
			}
		}

		private sealed class ConsoleSink : ICommandSink
		{
			private readonly bool _verbose;

			public ConsoleSink(bool verbose)
			{
				_verbose = verbose;
			}

			/// <summary>
			/// Each item of a collection; ToString, or "Name : Value" lines for an object whose type
			/// does not override ToString (a PSObject is shown as its base object).
			/// </summary>
			public void WriteObject(object obj)
			{
				if (obj is PSObject psObject)
				{
					obj = psObject.BaseObject;
				}
				if (obj == null)
				{
					return;
				}
				if (CommandProcessor.AsCollection(obj) is IEnumerable items)
				{
					// As PowerShell's formatter does, a collection is shown item by item.
					foreach (var item in items)
					{
						WriteObject(item);
					}
					return;
				}
				var toString = obj.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType;
				if (toString != typeof(object) && toString != typeof(ValueType))
				{
					Console.WriteLine(obj);
					return;
				}

				var properties = PSObject.AsPSObject(obj).Properties.ToList();
				var width = properties.Select(p => p.Name.Length).DefaultIfEmpty(0).Max();
				foreach (var property in properties)
				{
					object value;
					try
					{
						value = property.Value;
					}
					catch (Exception ex)
					{
						value = "(" + ex.Message + ")";
					}
					Console.WriteLine(property.Name.PadRight(width) + " : " + Format(value));
				}
				Console.WriteLine();
			}

			public void WriteWarning(string text) => Console.Error.WriteLine("WARNING: " + text);

			public void WriteCommandDetail(string text)
			{
				if (_verbose)
				{
					Console.Error.WriteLine("DETAIL: " + text);
				}
			}

			private static string Format(object value)
			{
				if (value is IEnumerable items && !(value is string))
				{
					return "{" + string.Join(", ", items.Cast<object>()) + "}";
				}
				return Convert.ToString(value);
			}
		}
	}
}
