/*
 * Declares the standard COM IPersist interface. GetClassID returns the raw HRESULT and writes the
 * class GUID out.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[Guid("0000010C-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPersist
	{
		[PreserveSig]
		int GetClassID(out Guid pClassID);
	}
}
