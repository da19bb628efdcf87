/*
 * Declares the creatable COM coclass for one cached file record, holding a 64-bit id, a path, a
 * file name and a hash collection, each with a getter and a setter. Constructing it with new
 * creates the native object from the class GUID, and each extern method is forwarded to that
 * object by the runtime. The DispIds match IFileHashCacheFile, so early-bound and late-bound calls
 * reach the same members.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("444a9e99-c9f2-4c16-8090-12a29d15ed42")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class FileHashCacheFileClass : IFileHashCacheFile, FileHashCacheFile
	{
		/// <summary>
		/// The id is marshalled as a 64-bit integer, the same type IFileHashCache uses for lookup,
		/// delete and hash updates.
		/// </summary>
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.I8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern long GetFileId();
		[DispId(1610743809)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string GetPath();
		[DispId(1610743810)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string GetFilename();
		[DispId(1610743811)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern object GetHashes1();
		[DispId(1610743812)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetFileId(long nFileId);
		[DispId(1610743813)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetPath(string bstrPath);
		[DispId(1610743814)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetFilename(string bstrFilename);
		[DispId(1610743815)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetHashes([MarshalAs(UnmanagedType.IDispatch), In()] object pFileHashes);
	}
}
