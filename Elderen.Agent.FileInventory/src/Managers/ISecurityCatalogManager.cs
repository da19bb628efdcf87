namespace Elderen.Agent.FileInventory.Managers
{
	/// <summary>
	/// The security catalog manager as exported by FileExportsProvider.
	/// </summary>
	public interface ISecurityCatalogManager
	{
	}
}
