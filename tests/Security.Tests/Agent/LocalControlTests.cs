/*
 * Tests the ILocalControl that the agent service serves, and the LocalControl object used
 * directly. RunWithACachedPolicy puts one agent configuration policy into the client-item cache of
 * a freshly attached platform, starts the service, runs the test and stops the service. It then
 * waits for the configuration agent and resets the configuration values, the known-server entry
 * and the logger writer. The last test points the registration base URL at a server it expects
 * registration to fail against, and checks that the failure is reported.
 */
using System;
using System.Linq;
using System.Threading;
using Elderen.Agent;
using Elderen.Agent.Configuration;
using Elderen.Agent.Logging;
using Elderen.Agent.Management;
using Elderen.Agent.Services;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Diagnostics;
using Elderen.Extensions;
using Microsoft.Win32;
using Security.Tests.ClientItems;
using Xunit;
using Zendedex.Data.Contracts.Agent.Configuration.Windows;

namespace Security.Tests.Agent
{
	/// <summary>The agent service serves ILocalControl, and its agents start from the cached policies.</summary>
	public class LocalControlTests
	{
		/// <summary>
		/// Values under this key are named by server base URLs, and the tests reset entries by that
		/// name.
		/// </summary>
		private const string KnownServersKey = @"SOFTWARE\Elderen\Agent\KnownServers";

		private sealed class NoClientItems : TestClientItemsManager
		{
		}

		/// <summary>
		/// New on each run, so a match in CachedConfigurationApplied can only come from the cached
		/// policy.
		/// </summary>
		private static readonly Guid[] CachedAlgorithmIds = { Guid.NewGuid(), Guid.NewGuid() };

		/// <summary>Whether the configuration agent wrote the cached policy's allowed algorithms within 10 s.</summary>
		private static bool CachedConfigurationApplied()
		{
			var configuration = new AgentConfiguration(new AgentConfigurationStorage(new ApplicationLog()));
			// SetEquals ignores order, and SpinUntil returns false once 10 s pass without a match.
			return SpinWait.SpinUntil(() => configuration.AllowedClientItemSignatureAlgorithmIds.SetEquals(CachedAlgorithmIds), TimeSpan.FromSeconds(10));
		}

		/// <summary>
		/// Runs the service's OnStart for an agent attached to a platform whose cache holds one agent
		/// configuration policy; the configuration it gets is removed afterwards.
		/// </summary>
		private static void RunWithACachedPolicy(Action<AgentService, Guid> test)
		{
			// A base URL unique to this run, so the known-server entry under it can be reset by
			// name afterwards.
			var baseUrl = $"https://ams-{Guid.NewGuid():N}.example.test/ams/";
			var platformId = Guid.NewGuid();
			var writer = Logger.Writer;
			var cache = new TestClientItemCache(platformId.ToString(), baseUrl);
			try
			{
				// Set before OnStart, so the service's agents see the platform whose cache holds
				// the policy.
				CoreManagementAgent.AttachedPlatformId = platformId;
				var contract = new WindowsAgentConfigurationContract { ItemId = Guid.NewGuid(), Name = "cached", AllowedClientItemSignatureAlgorithmIds = CachedAlgorithmIds };
				var policy = new ClientItem(contract.ItemId, ClientItemTypes.AgentPolicyId, Guid.Empty, Guid.Empty, contract.DataContractSerialize(), "hash-cached");
				Assert.True(cache.Manager.ClientDb.SetClientItems(new[] { policy }, true));

				using (var service = new AgentService())
				{
					service.OnStart(new string[0]);
					test(service, policy.ItemId);
					service.OnStop();
				}
			}
			finally
			{
				// The configuration agent applies the policy on a task of its own.
				CachedConfigurationApplied();
				// All three configuration value names are reset, matching the cleanup in
				// ConfigurationAgentTests.
				foreach (var name in new[] { AgentConfiguration.AllowedClientItemSignatureAlgorithmIdsName, AgentConfiguration.EventSignatureAlgorithmIdName, AgentConfiguration.InventoryHashAlgorithmIdsName })
				{
					TestRegistry.Set(@"SOFTWARE\Elderen\Agent\Configuration", name, null);
				}
				TestRegistry.Set(KnownServersKey, baseUrl, null);
				Logger.Writer = writer;
				cache.Dispose();
			}
		}

		[Fact]
		public void ALocalClientGetsTheRegistrationStateAndTheCachedPoliciesFromTheService()
		{
			RunWithACachedPolicy((service, policyId) =>
			{
				var client = AgentController.GetLocalControl();

				// The service must report the policy cached before it started among its applicable
				// policies.
				Assert.Contains(policyId, client.GetApplicablePolicies().Select(p => p.PolicyId));
				Assert.True(client.IsRegistered());

				// The agent is detached: no platform is known for the server's base URL.
				TestRegistry.Set(KnownServersKey, CoreManagementAgent.GetAmsBaseUrl(), null);
				// IsRegistered is asked again after the entry is reset, so its answer is not fixed
				// at start.
				Assert.False(client.IsRegistered());
				((IDisposable)client).Dispose();
			});
		}

		[Fact]
		public void TheConfigurationAgentAppliesThePolicyCachedBeforeTheStart()
		{
			// Runs the same wait as the cleanup, but here a timeout fails the test.
			RunWithACachedPolicy((service, policyId) => Assert.True(CachedConfigurationApplied()));
		}

		[Fact]
		public void RegisteringWithNoServerReportsTheFailure()
		{
			// Set returns the earlier value, which finally writes back; the GUID in the path makes
			// the URL unique to this run.
			var prior = TestRegistry.Set(@"SOFTWARE\Policies\Elderen\AMS", "BaseUrl", $"https://127.0.0.1:9/ams-{Guid.NewGuid():N}/");
			try
			{
				var clientItems = new NoClientItems();
				var control = new LocalControl(clientItems, new AgentController(clientItems));

				// Register returning true means the attempt began; its outcome is read once it has
				// ended.
				Assert.True(control.Register());
				// Allows up to 60 s for the attempt to end, failure included.
				Assert.True(SpinWait.SpinUntil(() => !control.IsRegistering(), TimeSpan.FromSeconds(60)));

				Assert.False(control.IsRegistered());
				Assert.False(string.IsNullOrEmpty(control.GetLastRegistrationFailureMessage()));
			}
			finally
			{
				TestRegistry.Set(@"SOFTWARE\Policies\Elderen\AMS", "BaseUrl", prior);
			}
		}
	}
}
