/*
 * Runtime-callable wrapper for the COM class with the given CLSID. Creating it instantiates the
 * COM object, and each extern member forwards to the matching dispatch id.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("e9152668-ce1c-41ef-a34c-7a3fb2d98f6b")]
	[ComImport]
	public class FileHashCacheClass : IFileHashCache, FileHashCache
	{
		[DispId(1610743808)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Open();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743809)]
		[return: MarshalAs(UnmanagedType.I8)]
		public virtual extern long GetFileIdByPathAndName([MarshalAs(UnmanagedType.BStr)] string bstrFullPathAndFileName, [MarshalAs(UnmanagedType.VariantBool)] bool bAllowCreate);

		[DispId(1610743810)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		public virtual extern object GetFileById1(long nFileId);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743811)]
		public virtual extern void DeleteFileById(long nFileId);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743812)]
		public virtual extern void UpdateHashesByFileId(long nFileId, [In][MarshalAs(UnmanagedType.IDispatch)] object pHashes);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743813)]
		public virtual extern void Close();
	}
}
