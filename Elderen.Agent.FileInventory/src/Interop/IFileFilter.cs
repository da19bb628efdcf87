/*
 * Declares an IUnknown-based COM interface with a single check. Because of PreserveSig, the raw
 * HRESULT comes back as an int instead of being thrown, so callers must test the value themselves.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ComImport]
	[Guid("A5450F83-0147-4A9D-8B70-72DE90CEE390")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFileFilter
	{
		[PreserveSig]
		int DoesFileFilterApply([In] uint ProcessId, [In, MarshalAs(UnmanagedType.BStr)] string FilePath, [In, MarshalAs(UnmanagedType.Interface)] IPropertyBag PropertyBag);
	}
}
