/*
 * P/Invoke declarations for wintrust.dll catalog administration: acquire an admin context, pass it
 * to the add or remove calls, release any catalog context that add returns, then release the admin
 * context.
 */
using System;
using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	/// <summary>
	/// Catalog administration functions of wintrust.dll, used to add and remove security catalogs.
	/// </summary>
	internal static class CryptCATApi
	{
		/// <summary>
		/// Every import here sets SetLastError, so after a false or zero return the cause can be
		/// read with Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CryptCATAdminAcquireContext(out IntPtr phCatAdmin, [In, MarshalAs(UnmanagedType.LPStruct)] Guid pgSubsystem, uint dwFlags);

		[DllImport("wintrust.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CryptCATAdminReleaseContext(IntPtr hCatAdmin, uint dwFlags);

		/// <summary>
		/// Returns a catalog context handle, or IntPtr.Zero on failure.
		/// </summary>
		[DllImport("wintrust.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern IntPtr CryptCATAdminAddCatalog(IntPtr hCatAdmin, string pwszCatalogFile, string pwszSelectBaseName, uint dwFlags);

		[DllImport("wintrust.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CryptCATAdminRemoveCatalog(IntPtr hCatAdmin, string pwszCatalogFile, uint dwFlags);

		[DllImport("wintrust.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CryptCATAdminReleaseCatalogContext(IntPtr hCatAdmin, IntPtr hCatInfo, uint dwFlags);
	}
}
