namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FCI: opens a file (PFNFCIOPEN).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr FciFileOpenDelegate([MarshalAs(UnmanagedType.LPStr)] String fileName, int oflag, int pmode, ref Int32 err, IntPtr userData);
}
