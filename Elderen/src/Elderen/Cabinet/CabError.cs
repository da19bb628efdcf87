namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Error information of FCI and FDI (ERF).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CabError
	{
		/// <summary>FCIERROR or FDIERROR code (erfOper).</summary>
		public int ErrorCode;
		/// <summary>C run-time or callback error value (erfType).</summary>
		public int ErrorType;
		/// <summary>The BOOL that FCI and FDI set when an error occurred.</summary>
		public int fError;
	}
}
