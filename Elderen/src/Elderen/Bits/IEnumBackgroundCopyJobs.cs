using System.Runtime.InteropServices;

namespace Elderen.Bits
{
	[ComImport]
	[Guid("1AF4F612-3B71-466F-8F58-7B6F73AC57AD")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IEnumBackgroundCopyJobs
	{
		/// <summary>
		/// Returns S_FALSE (not an exception) with fetched 0 at the end of the list.
		/// </summary>
		[PreserveSig]
		int Next(uint count, out IBackgroundCopyJob job, out uint fetched);
	}
}
