// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): a runspace
// is the variables and imported modules that the commands a PowerShell object runs share.

using System.Collections.Generic;
using System.Reflection;

namespace System.Management.Automation.Runspaces
{
	public class Runspace
	{
		internal Runspace()
		{
			SessionStateProxy = new SessionStateProxy(this);
		}

		/// <summary>Read by cmdlets through PSCmdlet.SessionState.PSVariable.</summary>
		internal Dictionary<string, object> Variables { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Module assemblies, in import order; searched for commands before the loaded assemblies.</summary>
		internal List<Assembly> Modules { get; } = new List<Assembly>();

		public SessionStateProxy SessionStateProxy { get; }

		public void Open()
		{
		}

		public void Close()
		{
		}
	}

	public class SessionStateProxy
	{
		private readonly Runspace _runspace;

		internal SessionStateProxy(Runspace runspace)
		{
			_runspace = runspace;
		}

		public void SetVariable(string name, object value)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}
			lock (_runspace.Variables)
			{
				_runspace.Variables[name] = value;
			}
		}
	}

	/// <summary>Holds nothing: the stand-in has no configured cmdlets, providers or formats.</summary>
	public sealed class RunspaceConfiguration
	{
		private RunspaceConfiguration()
		{
		}

		public static RunspaceConfiguration Create() => new RunspaceConfiguration();
	}

	public static class RunspaceFactory
	{
		public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration)
		{
			if (runspaceConfiguration == null)
			{
				throw new ArgumentNullException(nameof(runspaceConfiguration));
			}
			return new Runspace();
		}
	}
}
