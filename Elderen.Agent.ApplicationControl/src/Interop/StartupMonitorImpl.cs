/*
 * COM-creatable entry point whose Initialize starts the process-wide StartupMonitor singleton.
 * Later calls reuse the existing instance.
 */
using System;
using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	[ComVisible(true)]
	[Guid("9AA6EB2F-79B3-389B-B5DC-314D975E09BE")]
	// rule ignore CheckId:AC0014
	public sealed class StartupMonitorImpl : IStartupMonitor
	{
		public StartupMonitorImpl() { }
		~StartupMonitorImpl() { }

		public void Initialize()
		{
			StartupMonitor.Initialize();
		}
	}

}
