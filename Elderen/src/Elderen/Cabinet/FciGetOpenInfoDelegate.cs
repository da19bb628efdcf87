namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FCI: opens a file to add and gives its date, time and attributes (PFNFCIGETOPENINFO).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr FciGetOpenInfoDelegate([MarshalAs(UnmanagedType.LPStr)] string fileName, ref short rDate, ref short rTime, ref short attribs, ref int err, IntPtr userData);
}
