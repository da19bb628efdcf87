using Elderen.Agent.ClientItems;

namespace Zendedex.Agent.Util
{
    /// <summary>
    /// The client-item cache of this machine, opened on first use.
    /// </summary>
    public interface IClientItemManagerProvider
    {
        ClientItemManager ClientItemManager { get; }
    }
}
