/*
 * Declares the dual COM interface implemented by FileScanEngineClass, so callers can bind to the
 * interface instead of the coclass. The marshalling attributes match the coclass member for
 * member, except on GetCachedFile1. No member uses PreserveSig, so a failing HRESULT from any call
 * is thrown as an exception. Object results are typed as object, and callers cast them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ComImport]
	[Guid("51C441A3-379E-4DCF-876C-B496FB646E2A")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
	public interface IFileScanEngine
	{
		[DispId(1610743808)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return : MarshalAs(UnmanagedType.BStr)]
		string BuildFileLocationInventory([MarshalAs(UnmanagedType.BStr), In] string guidAgentId, [MarshalAs(UnmanagedType.IDispatch), In] object pClientItemManager, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR), In] string[] gaFileSpecs, [In] int dwPause, [In] int dwRecalc);
		[DispId(1610743809)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return : MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)]
		string[] BuildFileScanInventories([MarshalAs(UnmanagedType.BStr), In] string guidAgentId, [MarshalAs(UnmanagedType.IDispatch), In] object pClientItemManager, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR), In] string[] gaFileSpecs, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR), In] string[] gaReportingSpecs, [In] int dwPause, [In] int dwRecalc);
		[DispId(1610743810)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return : MarshalAs(UnmanagedType.BStr)]
		string BuildActivexDownloadInventory([MarshalAs(UnmanagedType.BStr), In] string guidAgentId);
		[DispId(1610743811)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Stop();
		/// <summary>
		/// dwImpersonateProcessId is an unsigned 32-bit value. pAlgorithmIds is a by-value
		/// SAFEARRAY of BSTR, so changes made on the native side are not copied back.
		/// </summary>
		[DispId(1610743812)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return : MarshalAs(UnmanagedType.IDispatch)]
		object GetFileHashes1([MarshalAs(UnmanagedType.BStr), In] string bstrPath, [In] uint dwImpersonateProcessId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_BSTR)] string[] pAlgorithmIds);
		/// <summary>
		/// These parameters carry no MarshalAs or In attributes. On a COM interface, strings are
		/// marshalled as BSTR by default, and by-value arguments go in only.
		/// </summary>
		[DispId(1610743813)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return : MarshalAs(UnmanagedType.IDispatch)]
		object GetCachedFile1(string bstrFullPathAndFileName, bool allowCreate);
		/// <summary>
		/// The file and the hash object go in as IDispatch. The two ref flags hold the values
		/// written by the native side once the call returns.
		/// </summary>
		[DispId(1610743814)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void EnsureCacheUpdated([MarshalAs(UnmanagedType.IDispatch), In] object pFile, [MarshalAs(UnmanagedType.IDispatch), In] object pCalculatedHashes, [In, Out] ref bool pbHashesChanged, [In, Out] ref bool pbFileChanged);
		[DispId(1610743815)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return : MarshalAs(UnmanagedType.IDispatch)]
		object GetAllCachedFiles1();
		/// <summary>
		/// Takes only a path, with no agent id or specs, and returns the result as a single BSTR.
		/// </summary>
		[DispId(1610743816)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return : MarshalAs(UnmanagedType.BStr)]
		string BuildCompleteFileResourceInventory([MarshalAs(UnmanagedType.BStr), In] string bstrPath);
	}
}
