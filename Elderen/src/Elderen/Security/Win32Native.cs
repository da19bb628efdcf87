using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Elderen.Security
{
	/// <summary>
	/// advapi32 SID calls and structures.
	/// </summary>
	internal static class Win32Native
	{
		internal const int ERROR_INSUFFICIENT_BUFFER = 122;
		internal const int ERROR_NONE_MAPPED = 1332;

		/// <summary>
		/// The 6-byte top-level authority of a SID.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct SID_IDENTIFIER_AUTHORITY
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public byte[] Value;

			public SID_IDENTIFIER_AUTHORITY(byte[] value)
			{
				Value = value;
			}

			/// <summary>
			/// The authority as a number, the six bytes read big-endian (5 for NT authority).
			/// </summary>
			public long ToLong()
			{
				long result = 0;
				foreach (byte b in Value)
				{
					result = (result << 8) | b;
				}
				return result;
			}
		}

		internal enum SID_NAME_USE
		{
			SidTypeUser = 1,
			SidTypeGroup,
			SidTypeDomain,
			SidTypeAlias,
			SidTypeWellKnownGroup,
			SidTypeDeletedAccount,
			SidTypeInvalid,
			SidTypeUnknown,
			SidTypeComputer,
			SidTypeLabel,
			SidTypeLogonSession
		}

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool LookupAccountSid(string lpSystemName, [MarshalAs(UnmanagedType.LPArray)] byte[] Sid, StringBuilder lpName, ref uint cchName, StringBuilder ReferencedDomainName, ref uint cchReferencedDomainName, out SID_NAME_USE peUse);
	}
}
