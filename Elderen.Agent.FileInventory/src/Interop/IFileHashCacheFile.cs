/*
 * Declares the dual COM interface for one cached file record: a 64-bit id, a path, a file name and
 * a hash collection, each with a getter and a setter. No member uses PreserveSig, so a failing
 * HRESULT from any call is raised as an exception and not returned as a value.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ComImport]
	[Guid("8bb51099-da3a-4cda-b778-b6cbefb9b2d9")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
	public interface IFileHashCacheFile
	{
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.I8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		long GetFileId();
		[DispId(1610743809)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string GetPath();
		[DispId(1610743810)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string GetFilename();
		/// <summary>
		/// The hash collection crosses as IDispatch and is typed as object. SetHashes takes the
		/// same kind of object back.
		/// </summary>
		[DispId(1610743811)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object GetHashes1();
		[DispId(1610743812)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetFileId(long nFileId);
		[DispId(1610743813)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetPath(string bstrPath);
		[DispId(1610743814)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetFilename(string bstrFilename);
		[DispId(1610743815)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetHashes([MarshalAs(UnmanagedType.IDispatch), In()] object pFileHashes);
	}
}
