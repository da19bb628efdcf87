/*
 * Declares the dual COM interface for the native hash cache. Its records are addressed by a 64-bit
 * file id, which GetFileIdByPathAndName returns from a full path. That id is the key for the
 * fetch, delete and hash-update members. Failing HRESULTs are thrown as exceptions, because no
 * member preserves its signature.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
	[Guid("a630e7d5-9602-4d89-a9d8-1a6c9972786e")]
	public interface IFileHashCache
	{
		[DispId(1610743808)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Open();
		[DispId(1610743809)]
		[return: MarshalAs(UnmanagedType.I8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		long GetFileIdByPathAndName(string bstrFullPathAndFileName, bool bAllowCreate);
		/// <summary>
		/// The record crosses as IDispatch and is typed as object, so callers cast it to the
		/// interface they need.
		/// </summary>
		[DispId(1610743810)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object GetFileById1(long nFileId);
		[DispId(1610743811)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DeleteFileById(long nFileId);
		[DispId(1610743812)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void UpdateHashesByFileId(long nFileId, [MarshalAs(UnmanagedType.IDispatch), In] object pHashes);
		[DispId(1610743813)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Close();
	}
}
