/*
 * Declares the dual COM interface for stepping through cached files one at a time. Next1 returns
 * each file as an IDispatch object, and failures are raised as exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
	[Guid("d7f03d5a-622f-45a0-a557-5bc496045c06")]
	public interface IFileHashCacheLazyFileCollection
	{
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object Next1();
		[DispId(1610743809)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Reset();
	}
}
