/*
 * Gives BitsJob and BitsManager a typed view of a BITS job. Because PreserveSig is not set, a
 * failing HRESULT from any method becomes an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Elderen.Bits
{
	/// <summary>
	/// The methods up to SetNotifyInterface, in vtable order.
	/// </summary>
	[ComImport]
	[Guid("37668D37-507E-4160-9316-26306D150B12")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyJob
	{
		/// <summary>
		/// Every slot must stay declared, even those typed as raw IntPtr, because removing or
		/// reordering one shifts the following calls to the wrong native methods.
		/// </summary>
		void AddFileSet(uint fileCount, IntPtr fileSet);
		void AddFile([MarshalAs(UnmanagedType.LPWStr)] string remoteUrl, [MarshalAs(UnmanagedType.LPWStr)] string localName);
		void EnumFiles(out IntPtr files);
		void Suspend();
		void Resume();
		void Cancel();
		void Complete();
		void GetId(out Guid id);
		void GetType(out JobType type);
		void GetProgress(IntPtr progress);
		void GetTimes(IntPtr times);
		void GetState(out JobState state);
		void GetError(out IBackgroundCopyError error);
		void GetOwner([MarshalAs(UnmanagedType.LPWStr)] out string owner);
		void SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string displayName);
		void GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] out string displayName);
		void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string description);
		void GetDescription([MarshalAs(UnmanagedType.LPWStr)] out string description);
		void SetPriority(int priority);
		void GetPriority(out int priority);
		/// <summary>
		/// BitsJob sets flags 0x1 and 0x2 (transferred and error) right after registering itself as
		/// the notify interface.
		/// </summary>
		void SetNotifyFlags(uint flags);
		void GetNotifyFlags(out uint flags);
		void SetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] object notifyInterface);
	}
}
