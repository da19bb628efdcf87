/*
 * Declares the standard COM IPersistPropertyBag interface. Every member returns its raw HRESULT as
 * an int for the caller to check.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ComImport]
	[Guid("37D84F60-42CB-11CE-8135-00AA004BB851")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPersistPropertyBag : IPersist
	{
		/// <summary>
		/// Managed interface inheritance does not carry COM vtable slots over, so GetClassID is
		/// redeclared with new to keep it ahead of InitNew, Load and Save.
		/// </summary>
		[PreserveSig]
		new int GetClassID(out Guid pClassID);
		[PreserveSig]
		int InitNew();
		[PreserveSig]
		int Load([In] IPropertyBag pPropBag, [In, MarshalAs(UnmanagedType.Interface)] object pErrorLog);
		[PreserveSig]
		int Save(IPropertyBag pPropBag, [In, MarshalAs(UnmanagedType.Bool)] bool fClearDirty, [In, MarshalAs(UnmanagedType.Bool)] bool fSaveAllProperties);
	}
}
