namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FCI: writes a temporary file name into tempName (PFNFCIGETTEMPFILE).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool FciGetTempFileDelegate(IntPtr tempName, Int32 cbTempName, IntPtr userData);
}
