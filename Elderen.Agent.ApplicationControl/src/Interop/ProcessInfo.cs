using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// A process as the ACS reports it: id, image path, command line and the image's hashes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ProcessInfo
	{
		public uint ProcessId;
		[MarshalAs(UnmanagedType.BStr)] public string FilePath;
		[MarshalAs(UnmanagedType.BStr)] public string Commandline;
		public Hashes FileHashes;
	}
}
