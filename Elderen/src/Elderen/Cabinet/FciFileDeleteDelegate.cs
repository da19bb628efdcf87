namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FCI: deletes a file (PFNFCIDELETE).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate Int32 FciFileDeleteDelegate([MarshalAs(UnmanagedType.LPStr)] string fileName, ref Int32 err, IntPtr userData);
}
