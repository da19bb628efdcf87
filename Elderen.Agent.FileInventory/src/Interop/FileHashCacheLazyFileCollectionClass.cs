/*
 * Declares the creatable COM coclass behind IFileHashCacheLazyFileCollection. Next1 returns each
 * item as a late-bound IDispatch object typed as object, which callers cast themselves, and Reset
 * is forwarded to the native object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("89035a97-5934-4bf4-9abc-ad1f80328c07")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class FileHashCacheLazyFileCollectionClass : IFileHashCacheLazyFileCollection, FileHashCacheLazyFileCollection
	{
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern object Next1();
		[DispId(1610743809)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Reset();
	}
}
