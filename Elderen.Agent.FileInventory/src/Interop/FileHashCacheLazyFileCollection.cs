using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	/// <summary>
	/// The coclass interface: new FileHashCacheLazyFileCollection() creates FileHashCacheLazyFileCollectionClass through COM.
	/// </summary>
	[ComImport]
	[Guid("d7f03d5a-622f-45a0-a557-5bc496045c06")]
	[CoClass(typeof(FileHashCacheLazyFileCollectionClass))]
	public interface FileHashCacheLazyFileCollection : IFileHashCacheLazyFileCollection
	{
	}
}
