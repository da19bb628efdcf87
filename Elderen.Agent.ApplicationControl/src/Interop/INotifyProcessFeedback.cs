/*
 * Native code calls this IUnknown-only callback interface by vtable slot, so members must stay in
 * this order and new ones must go after the existing ones.
 */
using System;
using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// Process feedback callbacks from the ACS into the configuration provider.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface INotifyProcessFeedback
	{
		[Obsolete("should use NotifyEvent method")]
		void NotifyProcessFeedback(uint processId, [MarshalAs(UnmanagedType.BStr)] string policyId, [MarshalAs(UnmanagedType.BStr)] string fileHash, [MarshalAs(UnmanagedType.BStr)] string fileLocation, [MarshalAs(UnmanagedType.BStr)] string userSid, [MarshalAs(UnmanagedType.BStr)] string parentFileHash, [MarshalAs(UnmanagedType.BStr)] string secondaryFileHash, [MarshalAs(UnmanagedType.BStr)] string commandline, [MarshalAs(UnmanagedType.Interface)] IPropertyBag PropertyBag);

		/// <summary>
		/// The whole event arrives as one struct passed by reference and marshalled in only, so
		/// changes made to it here do not flow back to the caller.
		/// </summary>
		void NotifyEvent([In] ref EventProperties EventProperties);
	}
}
