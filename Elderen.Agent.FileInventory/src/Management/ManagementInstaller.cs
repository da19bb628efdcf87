using System.ComponentModel;
using Elderen.Agent.Management;

namespace Elderen.Agent.FileInventory.Management
{
	/// <summary>
	/// The installer for the WMI provider.
	/// </summary>
	[RunInstaller(true)]
	public class ManagementInstaller : WmiProviderInstaller
	{
	}
}
