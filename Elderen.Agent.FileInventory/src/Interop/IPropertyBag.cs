/*
 * Declares the standard COM IPropertyBag interface. Property names go as LPWStr and values as
 * VARIANTs, and PreserveSig leaves each HRESULT for the caller to check.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ComImport]
	[ComVisible(true)]
	[Guid("55272A00-42CB-11CE-8135-00AA004BB851")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPropertyBag
	{
		/// <summary>
		/// pErrorLog is a raw pointer, so passing IntPtr.Zero sends a null pointer.
		/// </summary>
		[PreserveSig]
		int Read([MarshalAs(UnmanagedType.LPWStr), In] string pszPropName, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pVar, [In] IntPtr pErrorLog);
		[PreserveSig]
		int Write([MarshalAs(UnmanagedType.LPWStr), In] string pszPropName, [MarshalAs(UnmanagedType.Struct), In] ref object pVar);
	}
}
