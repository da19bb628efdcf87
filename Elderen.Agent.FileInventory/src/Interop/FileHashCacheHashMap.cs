using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	/// <summary>
	/// The coclass interface: new FileHashCacheHashMap() creates FileHashCacheHashMapClass through COM.
	/// </summary>
	[ComImport]
	[Guid("c3e99060-fed5-4810-add7-cdd5cba1d4c7")]
	[CoClass(typeof(FileHashCacheHashMapClass))]
	public interface FileHashCacheHashMap : IFileHashCacheHashMap
	{
	}
}
