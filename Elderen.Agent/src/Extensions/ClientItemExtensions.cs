using Elderen.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Agent.Extensions
{
    public static class ClientItemExtensions
    {
        /// <summary>
        /// Wraps the client item in its native COM client item (built on an MTA thread by the
        /// manager). Returns null for a null item or one whose contract has no COM face.
        /// </summary>
        public static IClientItem ToComClientItem(this ClientItem clientItem, ClientItemManager clientItemManager)
        {
            return clientItemManager.GetComClientItem(clientItem);
        }
    }
}
