using System.Runtime.InteropServices;

namespace Elderen.Bits
{
	/// <summary>
	/// The BITS coclass (CLSID_BackgroundCopyManager); creating it needs the Windows BITS service.
	/// </summary>
	[ComImport]
	[Guid("4991D34B-80A1-4291-83B6-3328366B9097")]
	internal class BackgroundCopyManager
	{
	}
}
