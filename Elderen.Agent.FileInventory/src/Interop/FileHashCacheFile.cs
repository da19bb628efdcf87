using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	/// <summary>
	/// The coclass interface: new FileHashCacheFile() creates FileHashCacheFileClass through COM.
	/// </summary>
	[ComImport]
	[Guid("8bb51099-da3a-4cda-b778-b6cbefb9b2d9")]
	[CoClass(typeof(FileHashCacheFileClass))]
	public interface FileHashCacheFile : IFileHashCacheFile
	{
	}
}
