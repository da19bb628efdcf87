/*
 * Checks that ConfigurationAgent, running against an AgentController over a fake client-item
 * manager, stores the allowed signature algorithms of an agent policy in the agent configuration
 * and reloads the signature verifier. The fake manager raises ClientItemsChanged on demand, and
 * the fake verifier only records that it was reloaded. Afterwards the agent configuration registry
 * values are deleted.
 */
using System;
using System.Linq;
using System.Threading;
using Elderen.Agent;
using Elderen.Agent.Configuration;
using Elderen.Agent.Logging;
using Elderen.Agent.Security.Cryptography.Algorithms;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Microsoft.Win32;
using Security.Tests.ClientItems;
using Xunit;
using Zendedex.Data.Contracts.Agent.Configuration.Windows;

namespace Security.Tests.Agent
{
	/// <summary>The configuration agent applies the agent-configuration policy the controller serves.</summary>
	public class ConfigurationAgentTests
	{
		/// <summary>
		/// A client item that hands back the given contract object as its inner contract, under a
		/// fresh item id.
		/// </summary>
		private sealed class PolicyItem : ClientItem
		{
			private readonly IClientItemContract _contract;

			public PolicyItem(Guid typeId, IClientItemContract contract)
			{
				_itemId = Guid.NewGuid();
				_typeId = typeId;
				_contract = contract;
			}

			public override IClientItemContract InnerContract => _contract;
		}

		internal sealed class ClientItems : TestClientItemsManager
		{
			public override event ClientItemsChangedEventHandler ClientItemsChanged;
			/// <summary>
			/// The ?. means a raise before the agent has subscribed does nothing, which is why the
			/// test repeats it.
			/// </summary>
			public void Raise(params ClientItem[] items) => ClientItemsChanged?.Invoke(new ClientItemsChangedEventArgs(items));
		}

		private sealed class Verifier : IClientItemSignatureVerifier
		{
			public readonly ManualResetEventSlim Reloaded = new ManualResetEventSlim();
			public void Reload() => Reloaded.Set();
			/// <summary>
			/// Verification is not expected in this test; a call would throw and fail it.
			/// </summary>
			public bool IsValidClientItem(Guid itemId, string strXml, string detachedSignaturesXml = null) => throw new NotSupportedException();
		}

		[Fact]
		public void AppliesTheAllowedAlgorithmsOfAnAgentPolicy()
		{
			var log = new ApplicationLog();
			var storage = new AgentConfigurationStorage(log);
			var clientItems = new ClientItems();
			var verifier = new Verifier();
			var allowed = new[] { Guid.NewGuid(), Guid.NewGuid() };
			var policy = new PolicyItem(ClientItemTypes.AgentPolicyId, new WindowsAgentConfigurationContract { AllowedClientItemSignatureAlgorithmIds = allowed });

			using (var cancellation = new CancellationTokenSource())
			{
				// The token handed to Run is cancelled in finally, which stops the agent even when
				// an assertion fails.
				new ConfigurationAgent(log, storage, verifier).Run(new AgentController(clientItems), cancellation.Token);
				try
				{
					// The agent subscribes on its own thread, so the change is repeated until seen.
					for (int i = 0; i < 50 && !verifier.Reloaded.Wait(200); i++)
					{
						clientItems.Raise(policy);
					}
					// At most 50 raises with a 200 ms wait each, so about 10 s, before this fails.
					Assert.True(verifier.Reloaded.IsSet);
					// Both sides are sorted before comparing, so only the set of ids matters and
					// not their order.
					Assert.Equal(allowed.OrderBy(id => id), new AgentConfiguration(storage).AllowedClientItemSignatureAlgorithmIds.OrderBy(id => id));
				}
				finally
				{
					cancellation.Cancel();
					// The key is opened writable; key? skips the cleanup when the key does not
					// exist.
					using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Elderen\Agent\Configuration", true))
					{
						key?.DeleteValue(AgentConfiguration.AllowedClientItemSignatureAlgorithmIdsName, false);
						key?.DeleteValue(AgentConfiguration.EventSignatureAlgorithmIdName, false);
						key?.DeleteValue(AgentConfiguration.InventoryHashAlgorithmIdsName, false);
					}
				}
			}
		}
	}
}
