/*
 * Supplies a ClientItemManager through MEF, wrapped in SafeLazy so it is built by the delegate
 * below rather than directly in the constructor.
 */
using System.ComponentModel.Composition;
using Elderen.Agent.ClientItems;
using Elderen;
using Zendedex.Attributes;

namespace Zendedex.Agent.Util
{
    [Export(typeof(IClientItemManagerProvider))]
    [ExportClassFactoryType(ExportClassFactoryType.ProcessReadWrite)]
    public sealed class ClientItemManagerProvider : IClientItemManagerProvider
    {
        private readonly SafeLazy<ClientItemManager> _clientItemManager;

        public ClientItemManager ClientItemManager => _clientItemManager.Value;

        public ClientItemManagerProvider()
        {
            // ClientItemCacheDataProvider reads this manager to find the client item database
            // location.
            _clientItemManager = new SafeLazy<ClientItemManager>(() => new ClientItemManager());
        }
    }
}
