using System;

namespace Elderen.Agent.ApplicationControl.Utils
{
	/// <summary>
	/// Machine state the startup monitor samples: last boot time and current CPU load.
	/// </summary>
	public interface IExtendedEnvironment : IDisposable
	{
		DateTimeOffset? LastBootupTime { get; }
		float CurrentCPUUsage { get; }
	}
}
