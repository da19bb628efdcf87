using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// Asks the agent, over its local IPC, which exit code was approved for a process.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IApprovedExitCodeCOMProvider
	{
		int GetApprovedExitCode(int processId);
		bool IsApprovedExitCode(int processId, int exitCode);
	}
}
