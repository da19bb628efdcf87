using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using Elderen.Agent.ClientItems;
using Elderen.Agent.Services;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Diagnostics;
using Zendedex.Attributes;

namespace Elderen.Agent
{
    /// <summary>
    /// Serves the agents the applicable policies: the agent-policy client items of the client-item
    /// cache, those already cached first. Every change to them raises ApplicablePoliciesChanged with
    /// all policies known; a new subscriber first gets those already known.
    /// </summary>
    [Export(typeof(IAgentController))]
    [ExportClassFactoryType(ExportClassFactoryType.Singleton)]
    public class AgentController : IAgentController
    {
        private readonly IClientItemsManager _clientItems;
        private readonly ConcurrentDictionary<Guid, ApplicablePolicy> _policies = new ConcurrentDictionary<Guid, ApplicablePolicy>();
        private readonly object _changeLock = new object();
        private ApplicablePoliciesChangedEventHandler _applicablePoliciesChanged;

        /// <summary>
        /// The loopback TCP port at which the agent service serves ILocalControl.
        /// </summary>
        public const int LocalControlPort = 5594;

        /// <summary>
        /// The address at which the agent service serves ILocalControl on this machine.
        /// </summary>
        public static readonly string LocalControlAddress = $"net.tcp://127.0.0.1:{LocalControlPort}/Elderen/Agent/LocalControl";

        /// <summary>
        /// Raised with all known policies when they change. A handler added while policies are known
        /// is called with them at once; a change waits until that call returns.
        /// </summary>
        public event ApplicablePoliciesChangedEventHandler ApplicablePoliciesChanged
        {
            add
            {
                lock (_changeLock)
                {
                    _applicablePoliciesChanged += value;
                    if (value != null && !_policies.IsEmpty)
                    {
                        // A handler's failure is logged, as a change's is, and leaves it subscribed.
                        try
                        {
                            value(new ApplicablePoliciesChangedEventArgs(_policies.Values));
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex, TraceEventType.Warning, "Failed to give the known applicable policies to {0}", value.Target?.GetType());
                        }
                    }
                }
            }
            remove
            {
                lock (_changeLock)
                {
                    _applicablePoliciesChanged -= value;
                }
            }
        }

        /// <summary>
        /// A client of the local agent service's ILocalControl.
        /// </summary>
        public static ILocalControl GetLocalControl()
        {
            var factory = new ChannelFactory<ILocalControl>(new NetTcpBinding(), new EndpointAddress(LocalControlAddress));
            LocalControl.OnOwnThread(factory.Open);
            return factory.CreateChannel();
        }

        public AgentController(IClientItemsManager clientItems)
        {
            _clientItems = clientItems ?? throw new ArgumentNullException(nameof(clientItems));
            _clientItems.ClientItemsChanged += OnClientItemsChanged;
            LoadCachedPolicies();
        }

        /// <summary>
        /// The message of the last refresh that failed; null after one that succeeded.
        /// </summary>
        public string LastApplicablePoliciesFailureMessage { get; private set; }

        public ApplicablePolicy[] GetApplicablePolicies()
        {
            return _policies.Values.ToArray();
        }

        public IEnumerable<T> GetApplicablePoliciesOfType<T>()
        {
            return _policies.Values.Select(p => p.ClientItem.InnerContract).OfType<T>().ToList();
        }

        /// <summary>
        /// Asks the cache to bring the agent policies up to date; those that changed come back
        /// through ClientItemsChanged. Failures (e.g. no server) are logged.
        /// </summary>
        public void RefreshApplicablePolicies()
        {
            try
            {
                _clientItems.RefreshClientItems(ClientItemTypes.AgentPolicyId);
                LastApplicablePoliciesFailureMessage = null;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to refresh the applicable policies");
                LastApplicablePoliciesFailureMessage = ex.Message;
            }
        }

        /// <summary>
        /// The agent policies already in the cache; a policy that a change brought in meanwhile is
        /// kept. A cache that cannot be read (e.g. the agent is not attached) is logged.
        /// </summary>
        private void LoadCachedPolicies()
        {
            if (!(_clientItems is ClientItemManager manager))
            {
                return;
            }
            try
            {
                foreach (var clientItem in manager.GetItemsByType(ClientItemTypes.AgentPolicyId).Values)
                {
                    _policies.TryAdd(clientItem.ItemId, new ApplicablePolicy { PolicyId = clientItem.ItemId, ClientItem = clientItem });
                }
                Logger.Info("{0} applicable policies in the cache", _policies.Count);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to read the cached applicable policies");
            }
        }

        private void OnClientItemsChanged(ClientItemsChangedEventArgs args)
        {
            var changed = args.ClientItems.Where(ci => ci.TypeId == ClientItemTypes.AgentPolicyId).ToList();
            if (changed.Count == 0)
            {
                return;
            }

            lock (_changeLock)
            {
                foreach (var clientItem in changed)
                {
                    _policies[clientItem.ItemId] = new ApplicablePolicy { PolicyId = clientItem.ItemId, ClientItem = clientItem };
                }

                Logger.Info("{0} applicable policies changed", changed.Count);
                _applicablePoliciesChanged?.Invoke(new ApplicablePoliciesChangedEventArgs(_policies.Values));
            }
        }
    }
}
