namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FCI: a file was placed in the cabinet (PFNFCIFILEPLACED).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate Int32 FciFilePlacedDelegate([In, Out] FciCurrentCab ccab, [MarshalAs(UnmanagedType.LPStr)] String fileName, Int32 cbFile, bool fContinuation, IntPtr userData);
}
