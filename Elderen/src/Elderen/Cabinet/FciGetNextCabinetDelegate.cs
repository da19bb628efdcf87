namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FCI: sets up the next cabinet of a set (PFNFCIGETNEXTCABINET).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool FciGetNextCabinetDelegate([In, Out] FciCurrentCab ccab, Int32 cbPrevCab, IntPtr userData);
}
