/*
 * Copies the Windows agent configuration policy into local configuration storage whenever the
 * controller reports that applicable policies changed. Run starts a background thread that
 * subscribes to the controller's event and idles until the cancellation token fires, then
 * unsubscribes. Each event hands its work to a task that writes the first policy's three algorithm
 * settings and then reloads the client item signature verifier.
 */
using Elderen.Agent.Security.Cryptography.Algorithms;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zendedex.Data.Contracts.Agent.Configuration.Windows;
using Zendedex.Logging;

namespace Elderen.Agent.Configuration
{
    /// <summary>
    /// Watches applicable agent configuration policies and applies them to the agent environment.
    /// </summary>
    [Export(ExportName, typeof(IElderenAgent))]
    public sealed class ConfigurationAgent : IElderenAgent
    {
        public const string ExportName = nameof(ConfigurationAgent);

        private readonly IApplicationLog _log;
        private readonly IAgentConfigurationStorage _storage;
        private readonly IClientItemSignatureVerifier _clientItemSignatureVerifier;

        #region ctor

        public ConfigurationAgent(IApplicationLog log, IAgentConfigurationStorage storage, IClientItemSignatureVerifier clientItemSignatureVerifier)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
            _clientItemSignatureVerifier = clientItemSignatureVerifier ?? throw new ArgumentNullException(nameof(clientItemSignatureVerifier));
        }

        #endregion

        public void Run(IAgentController controller, CancellationToken cancellationToken)
        {
            // Run returns at once, and as a background thread this one does not keep the process
            // alive at shutdown.
            new Thread(() => ThreadRun(controller, cancellationToken)) { IsBackground = true }.Start();
        }

        private void ThreadRun(IAgentController controller, CancellationToken cancellationToken)
        {
            // The handler ignores the event argument and captures controller, and keeping it in a
            // variable lets the same delegate be removed in the finally block.
            var applicablePoliciesChanged = new ApplicablePoliciesChangedEventHandler(evt => OnApplicablePoliciesChanged(controller));

            try
            {
                controller.ApplicablePoliciesChanged += applicablePoliciesChanged;
                // WaitOne returns true once the token is cancelled, which ends the loop. Otherwise
                // it times out after an hour and the loop logs again. A token that is already
                // cancelled still yields one log line.
                do
                {
                    _log.Verbose($"Configuration agent is alive.");
                }
                while (!cancellationToken.WaitHandle.WaitOne(TimeSpan.FromHours(1)));
            }
            catch (Exception ex)
            {
                _log.Exception(ex, $"Unexpected error in configuration agent thread.");
            }
            finally
            {
                controller.ApplicablePoliciesChanged -= applicablePoliciesChanged;
            }
        }

        private void OnApplicablePoliciesChanged(IAgentController controller)
        {
            // Processing runs on a task so the code raising the event is not held up. Failures are
            // logged inside the task and do not reach the caller.
            Task.Factory.StartNew(() =>
            {
                _log.Info($"Configuration agent processing applicable policies changed.");

                try
                {
                    var contracts = controller.GetApplicablePoliciesOfType<WindowsAgentConfigurationContract>().ToArray();

                    var contract = contracts.FirstOrDefault();

                    // When there are several policies, only the first one returned is applied.
                    // contract is non-null here because the array has more than one element.
                    if (contracts.Length > 1)
                    {
                        _log.Warning($"Multiple windows agent configuration policies, will use \"{contract.ItemId}\".");
                    }

                    if (contract != null)
                    {
                        _storage.SetValues(AgentConfiguration.AllowedClientItemSignatureAlgorithmIdsName, contract.AllowedClientItemSignatureAlgorithmIds);
                        _storage.SetValue(AgentConfiguration.EventSignatureAlgorithmIdName, contract.EventSignatureAlgorithmId);
                        _storage.SetValues(AgentConfiguration.InventoryHashAlgorithmIdsName, contract.InventoryHashAlgorithmIds);
                    }

                    // This runs even when no policy was found, and only after all three writes
                    // have finished.
                    _clientItemSignatureVerifier.Reload();
                }
                catch (Exception ex)
                {
                    _log.Exception(ex, $"Error processing applicable policy changes for configuration agent.");
                }
            });
        }
    }
}
