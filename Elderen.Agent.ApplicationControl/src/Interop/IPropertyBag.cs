using System;
using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// Standard OLE property bag the ACS passes with process feedback; its method order is fixed
	/// by the COM vtable.
	/// </summary>
	[ComImport]
	[Guid("55272A00-42CB-11CE-8135-00AA004BB851")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPropertyBag
	{
		[PreserveSig]
		int Read([MarshalAs(UnmanagedType.LPWStr), In] string pszPropName, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pVar, [In] IntPtr pErrorLog);

		[PreserveSig]
		int Write([MarshalAs(UnmanagedType.LPWStr), In] string pszPropName, [MarshalAs(UnmanagedType.Struct), In] ref object pVar);
	}
}
