using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// One audit/feedback event raised by the ACS for a process a policy applied to (or none did).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct EventProperties
	{
		[MarshalAs(UnmanagedType.BStr)] public string PolicyId;
		[MarshalAs(UnmanagedType.BStr)] public string PolicyFilterName;
		public bool PolicySendFeedback;
		public bool InteractiveProcess;
		[MarshalAs(UnmanagedType.BStr)] public string UserSid;
		public uint ViaProcessId;
		public ProcessInfo ProcInfo;
		public ProcessInfo ParentProcInfo;
		[MarshalAs(UnmanagedType.BStr)] public string SecondaryFileName;
		public Hashes SecondaryFileHashes;
	}
}
