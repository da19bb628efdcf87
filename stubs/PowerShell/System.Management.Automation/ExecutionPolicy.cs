// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): the
// execution policy names. The stand-in runs no scripts, so no policy is enforced.

namespace Microsoft.PowerShell
{
	public enum ExecutionPolicy
	{
		Unrestricted = 0,
		RemoteSigned = 1,
		AllSigned = 2,
		Restricted = 3,
		Default = 3,
		Bypass = 4,
		Undefined = 5,
	}

	public enum ExecutionPolicyScope
	{
		Process = 0,
		CurrentUser = 1,
		LocalMachine = 2,
		UserPolicy = 3,
		MachinePolicy = 4,
	}
}
