/*
 * Dual COM interface, so its members can be called early-bound or through IDispatch; every member
 * is a getter, so consumers only read configuration through it.
 */
using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// Configuration the ACS reads from its configuration provider: timings, settings and the
	/// applicable policies.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IApplicationControlConfiguration
	{
		/// <summary>
		/// Both members return IDispatch objects, so callers use them late-bound rather than as
		/// typed interfaces.
		/// </summary>
		object ClientItemManager { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
		object Policies { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
		uint MaxWaitForQueue { get; }
		uint MaxWaitInQueue { get; }
		uint MaxPreprocessing { get; }
		uint MaxProcessing { get; }
		uint CleanupInterval { get; }
		uint ExpireHash { get; }
		uint PauseProcess { get; }
		uint ThreadsPerProcessor { get; }
		uint MinClientItemRefresh { get; }
		string DefaultQuarantinePath { get; }
		bool AllowUserRequestedElevation { get; }
		string UserRequestedElevationStrings { get; }
		string PathExclusionString { get; }
		bool MemoryProtectionsEnabled { get; }
		bool AllowJITElevation { get; }
		bool LoadSystemTrayIcon { get; }
	}
}
