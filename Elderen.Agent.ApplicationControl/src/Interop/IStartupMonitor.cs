using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// Starts the process-wide startup monitor.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IStartupMonitor
	{
		void Initialize();
	}
}
