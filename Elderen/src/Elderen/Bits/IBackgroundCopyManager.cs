/*
 * Declares the BITS manager interface that BitsManager takes from the BackgroundCopyManager
 * coclass to create and list jobs.
 */
using System;
using System.Runtime.InteropServices;

namespace Elderen.Bits
{
	[ComImport]
	[Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyManager
	{
		void CreateJob([MarshalAs(UnmanagedType.LPWStr)] string displayName, JobType type, out Guid jobId, out IBackgroundCopyJob job);
		void GetJob(ref Guid jobId, out IBackgroundCopyJob job);
		/// <summary>
		/// flags receives a JobOwner value cast to uint.
		/// </summary>
		void EnumJobs(uint flags, out IEnumBackgroundCopyJobs jobs);
	}
}
