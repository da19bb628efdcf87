namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FCI: progress report (PFNFCISTATUS).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate Int32 FciStatusDelegate(FciStatus typeStatus, Int32 cb1, Int32 cb2, IntPtr userData);
}
