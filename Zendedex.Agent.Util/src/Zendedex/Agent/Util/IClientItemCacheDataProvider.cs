using System.Data;

namespace Zendedex.Agent.Util
{
    /// <summary>
    /// The client-item cache as a table for display, one row an item, keyed on the item id.
    /// </summary>
    public interface IClientItemCacheDataProvider
    {
        DataTable LoadClientItemData();
    }
}
