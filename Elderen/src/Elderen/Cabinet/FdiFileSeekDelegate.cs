namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FDI: moves in a file (PFNSEEK).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FdiFileSeekDelegate(IntPtr hf, int offset, int seektype);
}
