namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FCI: closes a file (PFNFCICLOSE).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FciFileCloseDelegate(IntPtr hf, ref int err, IntPtr userData);
}
