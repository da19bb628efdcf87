/*
 * Declares the BITS error interface; BitsJob.Error reads its code and a description in the UI
 * culture's LCID.
 */
using System;
using System.Runtime.InteropServices;

namespace Elderen.Bits
{
	[ComImport]
	[Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyError
	{
		void GetError(out int context, out int code);
		void GetFile(out IntPtr file);
		void GetErrorDescription(uint languageId, [MarshalAs(UnmanagedType.LPWStr)] out string description);
	}
}
