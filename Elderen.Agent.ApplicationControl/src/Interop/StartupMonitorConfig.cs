/*
 * Fixed StartupMonitor settings. Status is checked every 500 ms. Readiness is signalled after 120
 * seconds in total at or below 25% CPU, or once 300 seconds have passed since boot, on a wait
 * handle with the name below.
 */
using System.ComponentModel.Composition;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// Immutable configuration type for a StartupMonitor.
	/// </summary>
	[Export(typeof(IStartupMonitorConfig))]
	public sealed class StartupMonitorConfig : IStartupMonitorConfig
	{
		/// <summary>
		/// Name of the system-wide event handle, so other processes can open it by name to wait for
		/// readiness.
		/// </summary>
		public const string StartupReadyEventName = "ACAgentStartupReady";

		public int MonitorCheckIntervalMs
		{
			get { return 500; }
		}

		public int LowCPUPercentThreshold
		{
			get { return 25; }
		}

		public int RequiredTimeAtLowCPUSeconds
		{
			get { return 120; }
		}

		public int MaxPostBootSeconds
		{
			get { return 300; }
		}

		public string WaitHandleName
		{
			get { return StartupReadyEventName; }
		}
	}
}
