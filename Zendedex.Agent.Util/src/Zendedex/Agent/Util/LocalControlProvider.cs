/*
 * Exposes the ILocalControl obtained from AgentController through MEF, wrapped in SafeLazy so the
 * constructor itself does not call AgentController.
 */
using System.ComponentModel.Composition;
using Elderen.Agent;
using Elderen.Agent.Services;
using Elderen;
using Zendedex.Attributes;

namespace Zendedex.Agent.Util
{
    [Export(typeof(ILocalControlProvider))]
    [ExportClassFactoryType(ExportClassFactoryType.ProcessReadWrite)]
    public sealed class LocalControlProvider : ILocalControlProvider
    {
        private readonly SafeLazy<ILocalControl> _localControl;

        public ILocalControl LocalControl => _localControl.Value;

        public LocalControlProvider()
        {
            // ClientItemCacheDataProvider reads LocalControl in its constructor and asks it for
            // applicable policies while loading.
            _localControl = new SafeLazy<ILocalControl>(() => AgentController.GetLocalControl());
        }
    }
}
