using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Elderen.Win32.Win32Native
{
	/// <summary>
	/// netapi32 calls.
	/// </summary>
	public static class NetApi
	{
		private const int NERR_Success = 0;

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		private static extern int NetGetJoinInformation(string lpServer, out IntPtr lpNameBuffer, out NetJoinStatus bufferType);

		[DllImport("netapi32.dll")]
		[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		private static extern int NetApiBufferFree(IntPtr buffer);

		/// <summary>
		/// The join status of this computer and the name of its domain or workgroup. Throws a
		/// Win32Exception when the call fails.
		/// </summary>
		public static (NetJoinStatus Status, string Name) GetDomainOrWorkgroup()
		{
			var result = NetGetJoinInformation(null, out var nameBuffer, out var status);
			if (result != NERR_Success)
			{
				throw new Win32Exception(result);
			}
			try
			{
				return (status, Marshal.PtrToStringUni(nameBuffer));
			}
			finally
			{
				NetApiBufferFree(nameBuffer);
			}
		}
	}
}
