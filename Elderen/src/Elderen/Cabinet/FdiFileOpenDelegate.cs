namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FDI: opens a file (PFNOPEN).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr FdiFileOpenDelegate([MarshalAs(UnmanagedType.LPStr)] String fileName, int oflag, int pmode);
}
