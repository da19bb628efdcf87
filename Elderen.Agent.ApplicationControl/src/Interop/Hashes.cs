using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// File hashes computed by the ACS, each base64 encoded; a hash that was not computed is null
	/// or empty.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Hashes
	{
		[MarshalAs(UnmanagedType.BStr)] public string Md5;
		[MarshalAs(UnmanagedType.BStr)] public string Sha1;
		[MarshalAs(UnmanagedType.BStr)] public string Sha256;
		[MarshalAs(UnmanagedType.BStr)] public string Sha384;
		[MarshalAs(UnmanagedType.BStr)] public string Sha512;
		[MarshalAs(UnmanagedType.BStr)] public string Authenticode;
		[MarshalAs(UnmanagedType.BStr)] public string Authenticode2;
	}
}
