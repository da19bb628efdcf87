using Elderen.Agent.ApplicationControl.Models;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// The agent's local IPC endpoint used by ACS components in other processes.
	/// </summary>
	public interface ILocalAcsControl
	{
		int GetApprovedExitCode(int processId);
		bool IsApprovedExitCode(int processId, int exitCode);
		void RecordJustifcation(ACJustificationInternal justification);
	}
}
