namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FCI: moves in a file (PFNFCISEEK).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate Int32 FciFileSeekDelegate(IntPtr hf, Int32 offset, Int32 seektype, ref Int32 err, IntPtr userData);
}
