using System.Runtime.InteropServices;

namespace Elderen.Agent.FileInventory.Interop
{
	/// <summary>
	/// The coclass interface: new FileScanEngine() creates FileScanEngineClass through COM.
	/// </summary>
	[ComImport]
	[Guid("51C441A3-379E-4DCF-876C-B496FB646E2A")]
	[CoClass(typeof(FileScanEngineClass))]
	public interface FileScanEngine : IFileScanEngine
	{
	}
}
