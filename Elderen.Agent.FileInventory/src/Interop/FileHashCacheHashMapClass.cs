/*
 * Declares the creatable COM coclass for a map from hash algorithm ids to Base64 hash strings.
 * Constructing it with new creates the native object from its class GUID, and every method is
 * forwarded to that object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3d45cb57-b94d-48b1-8a64-61e2bd53ce45")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class FileHashCacheHashMapClass : IFileHashCacheHashMap, FileHashCacheHashMap
	{
		/// <summary>
		/// The keys come back as a SAFEARRAY of BSTRs, which is marshalled into a managed string
		/// array.
		/// </summary>
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string[] GetHashAlgorithmIds();
		[DispId(1610743809)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string GetHash(string bstrHashAlgorithmId);
		[DispId(1610743810)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetHash(string bstrHashAlgorithmId, string bstrHashBase64);
	}
}
