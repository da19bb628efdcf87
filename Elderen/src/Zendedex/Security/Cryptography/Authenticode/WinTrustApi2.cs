/*
 * Binds wintrust.dll functions that open and walk Windows catalog files and hash files for catalog
 * lookup, together with the flag constants and struct layouts those calls use. Handles and item
 * pointers stay raw IntPtr values. Only CryptCATStoreFromHandle copies its result into a managed
 * struct, so callers turn the enumerate results into CRYPTCATMEMBER or CRYPTCATATTRIBUTE
 * themselves. A handle from CryptCATOpen feeds the enumerate calls, each of which takes the
 * previous item pointer and returns the next, and CryptCATClose releases it. A
 * CryptCATAdminAcquireContext2 context is released with CryptCATAdminReleaseContext.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Zendedex.Security.Cryptography.Authenticode
{
	/// <summary>
	/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388203(v=vs.85).aspx
	/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388198(v=vs.85).aspx
	/// </summary>
	public static class WinTrustApi2
	{
		/// <summary>
		/// https://msdn.microsoft.com/en-us/ms813820.aspx
		/// </summary>
		public const uint
			CRYPTCAT_OPEN_CREATENEW = 1,
			CRYPTCAT_OPEN_ALWAYS = 2,
			CRYPTCAT_OPEN_EXISTING = 4,
			CRYPTCAT_OPEN_EXCLUDE_PAGE_HASHES = 65536,
			CRYPTCAT_OPEN_INCLUDE_PAGE_HASHES = 131072,
			CRYPTCAT_OPEN_VERIFYSIGHASH = 268435456,
			CRYPTCAT_OPEN_NO_CONTENT_HCRYPTMSG = 536870912,
			CRYPTCAT_OPEN_SORTED = 1073741824,
			CRYPTCAT_OPEN_FLAGS_MASK = 4294901760;

		/// <summary>
		/// Attribute flags combine into CRYPTCATATTRIBUTE.dwAttrTypeAndAction, with the name type
		/// in the low bits and the data form and authentication in higher bits. The CDF error codes
		/// add an area to a specific code: CRYPTCAT_E_CDF_MEMBER_FILE_PATH is 65537, which is
		/// CRYPTCAT_E_AREA_MEMBER (65536) plus 1.
		/// </summary>
		public const uint
			CRYPTCAT_MEMBER_SORTED = 1073741824,
			CRYPTCAT_ATTR_AUTHENTICATED = 268435456,
			CRYPTCAT_ATTR_UNAUTHENTICATED = 536870912,
			CRYPTCAT_ATTR_NAMEASCII = 1, CRYPTCAT_ATTR_NAMEOBJID = 2,
			CRYPTCAT_ATTR_DATAASCII = 65536,
			CRYPTCAT_ATTR_DATABASE64 = 131072,
			CRYPTCAT_ATTR_DATAREPLACE = 262144,
			CRYPTCAT_E_AREA_HEADER = 0,
			CRYPTCAT_E_AREA_MEMBER = 65536,
			CRYPTCAT_E_AREA_ATTRIBUTE = 131072,
			CRYPTCAT_E_CDF_UNSUPPORTED = 1,
			CRYPTCAT_E_CDF_DUPLICATE = 2,
			CRYPTCAT_E_CDF_TAGNOTFOUND = 4,
			CRYPTCAT_E_CDF_MEMBER_FILE_PATH = 65537,
			CRYPTCAT_E_CDF_MEMBER_INDIRECTDATA = 65538,
			CRYPTCAT_E_CDF_MEMBER_FILENOTFOUND = 65540,
			CRYPTCAT_E_CDF_BAD_GUID_CONV = 131073,
			CRYPTCAT_E_CDF_ATTR_TOOFEWVALUES = 131074,
			CRYPTCAT_E_CDF_ATTR_TYPECOMBO = 131076;

		/// <summary>
		/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa388211.aspx
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct CRYPTCATSTORE
		{
			/// <summary>
			/// Field order and types mirror the native struct. Under sequential layout, reordering
			/// or retyping any field shifts every later offset and corrupts the copy made by
			/// CryptCATStoreFromHandle.
			/// </summary>
			public uint cbStruct;
			public uint dwPublicVersion;

			/// <summary>
			/// Marshalled from a native UTF-16 string pointer into a new managed string when the
			/// struct is copied.
			/// </summary>
			[MarshalAs(UnmanagedType.LPWStr)]
			public string pwszP7File;

			/// <summary>
			/// These handles are copied as plain pointer-sized values, and nothing in this struct
			/// releases them.
			/// </summary>
			public IntPtr hProv;
			public uint dwEncodingType;
			public uint fdwStoreFlags;
			public IntPtr hReserved;
			public IntPtr hAttrs;
			public IntPtr hCryptMsg;
			public IntPtr hSorted;
		}

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388185(v=vs.85).aspx
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct CRYPTCATATTRIBUTE
		{
			internal uint cbStruct;
			/// <summary>
			/// With CharSet.Unicode, this string field marshals as a pointer to a UTF-16 string.
			/// </summary>
			internal string pwszReferenceTag;
			/// <summary>
			/// Holds a combination of CRYPTCAT_ATTR_* flags; for example, authenticated plus ASCII
			/// name gives 268435456 | 1 = 268435457.
			/// </summary>
			internal uint dwAttrTypeAndAction;
			internal uint cbValue;

			/// <summary>
			/// Points to cbValue bytes of attribute data in native memory, which are read with
			/// Marshal.Copy using that count.
			/// </summary>
			internal IntPtr pbValue;
			/// <summary>
			/// Reserved for future use. Must be zero
			/// </summary>
			internal uint dwReserved;
		}

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388187(v=vs.85).aspx
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct CRYPTCATMEMBER
		{
			internal uint cbStruct;
			internal string pwszReferenceTag;
			internal string pwszFileName;
			internal Guid gSubjectType;
			/// <summary>
			/// Can carry CRYPTCAT_MEMBER_SORTED from the constants above.
			/// </summary>
			internal uint fdwMemberFlags;
			internal IntPtr pIndirectData;
			internal uint dwCertVersion;
			/// <summary>
			///Reserved for future use
			/// </summary>
			internal uint dwReserved;
			/// <summary>
			///Reserved for future use
			/// </summary>
			internal IntPtr hReserved;
			/// <summary>
			/// The blobs are embedded by value, so their count and pointer take space inside the
			/// member struct itself rather than behind another pointer.
			/// </summary>
			internal CRYPTOAPI_BLOB sEncodedIndirectData;
			internal CRYPTOAPI_BLOB sEncodedMemberInfo;
		}

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa381414(v=vs.85).aspx
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct CRYPTOAPI_BLOB
		{
			/// <summary>
			/// Byte count of the buffer that pbData points to.
			/// </summary>
			internal uint cbData;
			internal IntPtr pbData;
		}

		/// <summary>
		///https://msdn.microsoft.com/en-us/library/windows/desktop/aa386504.aspx 
		/// </summary>
		[DllImport("wintrust.dll")]
		public static extern bool IsCatalogFile(SafeFileHandle hFile, [MarshalAs(UnmanagedType.LPWStr)] string pwszFileName);

		/// <summary>
		///https://msdn.microsoft.com/en-us/library/windows/desktop/aa386504.aspx 
		/// </summary>
		[DllImport("wintrust.dll")]
		public static extern bool IsCatalogFile(IntPtr hFile, [MarshalAs(UnmanagedType.LPWStr)] string pwszFileName);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388195(v=vs.85).aspx
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern void CryptCATClose(IntPtr handle);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388198(v=vs.85).aspx
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern IntPtr CryptCATOpen([In, MarshalAs(UnmanagedType.LPWStr)] string pwszFileName, [In] uint fdwOpenFlags, [In] IntPtr hProv, [In] uint dwPublicVersion, [In] uint dwEncodingType);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388211(v=vs.85).aspx
		/// </summary>
		public static CRYPTCATSTORE CryptCATStoreFromHandle(IntPtr hCatalog)
		{
			// Gets a pointer to the store behind the catalog handle, and this wrapper does not
			// free that pointer.
			IntPtr pStore = CryptCATStoreFromHandlePtr(hCatalog);
			// On failure it returns an all-zero struct instead of throwing, so callers must check
			// for a zero cbStruct or read Marshal.GetLastWin32Error, which SetLastError on the
			// import keeps available.
			if (pStore == IntPtr.Zero)
				return default(CRYPTCATSTORE);
			// Copies the native store into a managed value, so later native-side changes do not
			// appear in the result.
			return (CRYPTCATSTORE)Marshal.PtrToStructure(pStore, typeof(CRYPTCATSTORE));
		}

		/// <summary>
		/// EntryPoint binds the native export under a private name, so the public managed wrapper
		/// can keep the original name.
		/// </summary>
		[DllImport("wintrust.dll", EntryPoint = "CryptCATStoreFromHandle", SetLastError = true)]
		private static extern IntPtr CryptCATStoreFromHandlePtr([In] IntPtr hCatalog);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388188%28v=vs.85%29.aspx
		/// get first or next catalog Attribute
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern IntPtr CryptCATEnumerateCatAttr(IntPtr hCatalog, IntPtr pPrevAttr);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388193%28v=vs.85%29.aspx
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern IntPtr CryptCATEnumerateMember(IntPtr hCatalog, IntPtr pPrevMember);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa388186%28v=vs.85%29.aspx
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern IntPtr CryptCATEnumerateAttr(IntPtr hCatalog, IntPtr pCatMember, IntPtr pPrevAttr);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa382384(v=vs.85).aspx
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern bool CryptCATAdminCalcHashFromFileHandle(SafeFileHandle hFile, [In, Out] ref uint pcbHash, [In, Out] byte[] pbHash, uint dwFlags);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa382384(v=vs.85).aspx
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern bool CryptCATAdminCalcHashFromFileHandle(SafeFileHandle hFile, [In, Out] ref uint pcbHash, IntPtr pbHash, uint dwFlags);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa382383(v=vs.85).aspx
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern bool CryptCATAdminAcquireContext2([In, Out] ref IntPtr phCatAdmin, [Optional, In] IntPtr pgSubsystem, [MarshalAs(UnmanagedType.LPWStr)] string pwszHashAlgorithm, [Optional, In] IntPtr pStrongHashPolicy, uint dwFlags);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa382385(v=vs.85).aspx
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern bool CryptCATAdminCalcHashFromFileHandle2([In] IntPtr hCatAdmin, SafeFileHandle hFile, [In, Out] ref uint pcbHash, [Optional, In] IntPtr pbHash, uint dwFlags);

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa382398(v=vs.85).aspx
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		public static extern bool CryptCATAdminReleaseContext([In] IntPtr hCatAdmin, uint dwFlags);
	}
}
