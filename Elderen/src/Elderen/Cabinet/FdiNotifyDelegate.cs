namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FDI: a step of FDICopy (PFNFDINOTIFY); the result depends on the step.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr FdiNotifyDelegate(FdiNotificationType fdint, [In] FdiNotification fdin);
}
