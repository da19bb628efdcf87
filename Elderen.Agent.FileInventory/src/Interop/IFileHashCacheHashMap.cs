/*
 * Declares the dual COM interface for a set of hashes keyed by algorithm id, with each hash stored
 * and passed as a Base64 string.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
	[Guid("c3e99060-fed5-4810-add7-cdd5cba1d4c7")]
	public interface IFileHashCacheHashMap
	{
		/// <summary>
		/// The keys come back as a SAFEARRAY of BSTRs marshalled to string[], and each of them can
		/// be passed to GetHash.
		/// </summary>
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string[] GetHashAlgorithmIds();
		[DispId(1610743809)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string GetHash(string bstrHashAlgorithmId);
		[DispId(1610743810)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetHash(string bstrHashAlgorithmId, string bstrHashBase64);
	}
}
