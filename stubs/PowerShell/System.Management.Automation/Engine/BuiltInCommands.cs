// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): the two
// built-in commands a runspace is set up with. Import-Module loads a module assembly into the
// runspace, so PowerShell.Invoke finds its cmdlets; Set-ExecutionPolicy does nothing, since the
// stand-in runs no scripts.

using Microsoft.PowerShell;

namespace System.Management.Automation.StandIn
{
	[Cmdlet("Import", "Module")]
	internal sealed class ImportModuleCommand : PSCmdlet
	{
		/// <summary>Module names or assembly paths (see CommandDiscovery.LoadModule).</summary>
		[Parameter(Position = 0, Mandatory = true)]
		public string[] Name { get; set; }

		protected override void ProcessRecord()
		{
			var modules = Processor.Runspace.Modules;
			foreach (var name in Name)
			{
				var assembly = CommandDiscovery.LoadModule(name);
				lock (modules)
				{
					if (!modules.Contains(assembly))
					{
						modules.Add(assembly);
					}
				}
			}
		}
	}

	[Cmdlet("Set", "ExecutionPolicy")]
	internal sealed class SetExecutionPolicyCommand : PSCmdlet
	{
		[Parameter(Position = 0, Mandatory = true)]
		public ExecutionPolicy ExecutionPolicy { get; set; }

		[Parameter(Position = 1)]
		public ExecutionPolicyScope Scope { get; set; }

		[Parameter]
		public SwitchParameter Force { get; set; }
	}
}
