/*
 * Declares the creatable COM coclass for the scan engine. Its methods return inventories as BSTR
 * strings or string arrays, compute hashes for a path, and read or update the native hash cache.
 * Object arguments and results cross as IDispatch and are typed as object, so callers cast results
 * to the interface they expect. The DispIds match IFileScanEngine, so calls through the interface
 * and through the coclass reach the same members.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("7CDE3816-35DC-4D4A-9BEA-41033D9F76D4")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class FileScanEngineClass : IFileScanEngine, FileScanEngine
	{
		/// <summary>
		/// gaFileSpecs crosses as a SAFEARRAY of BSTR and pClientItemManager as an IDispatch
		/// pointer. The two ints are passed by value, and the result is a single BSTR.
		/// </summary>
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string BuildFileLocationInventory([MarshalAs(UnmanagedType.BStr), In()] string guidAgentId, [MarshalAs(UnmanagedType.IDispatch), In()] object pClientItemManager, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR), In()] string[] gaFileSpecs, [In()] int dwPause, [In()] int dwRecalc);
		/// <summary>
		/// This method takes a second SAFEARRAY, gaReportingSpecs, alongside the file specs, and
		/// returns an array of strings instead of one string.
		/// </summary>
		[DispId(1610743809)]
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string[] BuildFileScanInventories([MarshalAs(UnmanagedType.BStr), In()] string guidAgentId, [MarshalAs(UnmanagedType.IDispatch), In()] object pClientItemManager, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR), In()] string[] gaFileSpecs, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR), In()] string[] gaReportingSpecs, [In()] int dwPause, [In()] int dwRecalc);
		[DispId(1610743810)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string BuildActivexDownloadInventory([MarshalAs(UnmanagedType.BStr), In()] string guidAgentId);
		[DispId(1610743811)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Stop();
		/// <summary>
		/// pAlgorithmIds has no explicit In attribute, but a by-value array is marshalled in only
		/// by default, so any changes made on the native side are not copied back.
		/// </summary>
		[DispId(1610743812)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern object GetFileHashes1([MarshalAs(UnmanagedType.BStr), In()] string bstrPath, [In()] uint dwImpersonateProcessId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pAlgorithmIds);
		[DispId(1610743813)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern object GetCachedFile1([MarshalAs(UnmanagedType.BStr), In()] string bstrFullPathAndFileName, [In()] bool allowCreate);
		/// <summary>
		/// Both flags are ref with In and Out. Their values go to the native side, and the values
		/// it writes are copied back, so read them only after the call returns.
		/// </summary>
		[DispId(1610743814)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void EnsureCacheUpdated([MarshalAs(UnmanagedType.IDispatch), In()] object pFile, [MarshalAs(UnmanagedType.IDispatch), In()] object pCalculatedHashes, [In(), Out()] ref bool pbHashesChanged, [In(), Out()] ref bool pbFileChanged);
		[DispId(1610743815)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern object GetAllCachedFiles1();
		[DispId(1610743816)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string BuildCompleteFileResourceInventory([MarshalAs(UnmanagedType.BStr), In()] string bstrPath);
	}
}
