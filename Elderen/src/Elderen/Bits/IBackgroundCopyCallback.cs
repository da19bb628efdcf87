/*
 * Declares the COM callback interface BITS calls on a job's notify object; its methods must keep
 * vtable order.
 */
using System.Runtime.InteropServices;

namespace Elderen.Bits
{
	[ComImport]
	[Guid("97EA99C7-0186-4AD4-8DF9-C5B4E0ED6B22")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyCallback
	{
		void JobTransferred(IBackgroundCopyJob job);
		void JobError(IBackgroundCopyJob job, IBackgroundCopyError error);
		void JobModification(IBackgroundCopyJob job, uint reserved);
	}
}
