using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	/// <summary>
	/// The coclass interface: new FileHashCache() creates FileHashCacheClass through COM.
	/// </summary>
	[ComImport]
	[Guid("a630e7d5-9602-4d89-a9d8-1a6c9972786e")]
	[CoClass(typeof(FileHashCacheClass))]
	public interface FileHashCache : IFileHashCache
	{
	}
}
