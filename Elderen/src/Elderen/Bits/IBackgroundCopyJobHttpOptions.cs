/*
 * Declares the HTTP options interface that BitsJob.SetSecurityFlags obtains by casting the job.
 * The cast yields null where the job lacks it.
 */
using System;
using System.Runtime.InteropServices;

namespace Elderen.Bits
{
	/// <summary>
	/// BITS 2.5 and later; older BITS jobs do not give this interface.
	/// </summary>
	[ComImport]
	[Guid("F1BD1079-9F01-4BDC-8036-F09B70095066")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyJobHttpOptions
	{
		void SetClientCertificateByID(int storeLocation, [MarshalAs(UnmanagedType.LPWStr)] string storeName, IntPtr certHashBlob);
		void SetClientCertificateByName(int storeLocation, [MarshalAs(UnmanagedType.LPWStr)] string storeName, [MarshalAs(UnmanagedType.LPWStr)] string subjectName);
		void RemoveClientCertificate();
		void GetClientCertificate(out int storeLocation, out IntPtr storeName, out IntPtr certHashBlob, out IntPtr subjectName);
		void SetCustomHeaders([MarshalAs(UnmanagedType.LPWStr)] string requestHeaders);
		void GetCustomHeaders(out IntPtr requestHeaders);
		/// <summary>
		/// BitsJob calls only this method; the earlier slots stay declared so that this one falls
		/// at its native vtable position.
		/// </summary>
		void SetSecurityFlags(SecurityFlags flags);
	}
}
