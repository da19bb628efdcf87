using System;
using System.Linq;
using System.Threading;
using Elderen.Agent;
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
	/// <summary>J03/J05/J07: the agent service serves ILocalControl, and its agents start from the cached policies.</summary>
	public class LocalControlTests
	{
		private const string KnownServersKey = @"SOFTWARE\Elderen\Agent\KnownServers";

		public sealed class PolicyReadingAgent : ElderenAgentBase
		{
			public static readonly ManualResetEventSlim Read = new ManualResetEventSlim();
			public static Guid[] PolicyIds;

			protected override void OnRun()
			{
				PolicyIds = Controller.GetApplicablePoliciesOfType<WindowsAgentConfigurationContract>().Select(p => p.ItemId).ToArray();
				Read.Set();
			}
		}

		private sealed class NoClientItems : TestClientItemsManager
		{
		}

		/// <summary>
		/// Runs the service's OnStart for an agent attached to a platform whose cache holds one agent
		/// policy, with the given agent listed (or none).
		/// </summary>
		private static void RunWithACachedPolicy(Type agent, Action<AgentService, Guid> test)
		{
			var baseUrl = $"https://ams-{Guid.NewGuid():N}.example.test/ams/";
			var platformId = Guid.NewGuid();
			var writer = Logger.Writer;
			var cache = new TestClientItemCache(platformId.ToString(), baseUrl);
			try
			{
				CoreManagementAgent.AttachedPlatformId = platformId;
				var contract = new WindowsAgentConfigurationContract { ItemId = Guid.NewGuid(), Name = "cached", AllowedClientItemSignatureAlgorithmIds = new Guid[0] };
				var policy = new ClientItem(contract.ItemId, ClientItemTypes.AgentPolicyId, Guid.Empty, Guid.Empty, contract.DataContractSerialize(), "hash-cached");
				Assert.True(cache.Manager.ClientDb.SetClientItems(new[] { policy }, true));
				if (agent != null)
				{
					TestRegistry.Set(AgentService.AgentsKeyName, agent.FullName, agent.Assembly.GetName().Name);
				}

				using (var service = new AgentService())
				{
					service.OnStart(new string[0]);
					test(service, policy.ItemId);
					service.OnStop();
				}
			}
			finally
			{
				if (agent != null)
				{
					TestRegistry.Set(AgentService.AgentsKeyName, agent.FullName, null);
				}
				TestRegistry.Set(KnownServersKey, baseUrl, null);
				Logger.Writer = writer;
				cache.Dispose();
			}
		}

		[Fact]
		public void ALocalClientGetsTheRegistrationStateAndTheCachedPoliciesFromTheService()
		{
			RunWithACachedPolicy(null, (service, policyId) =>
			{
				var client = AgentController.GetLocalControl();

				Assert.Contains(policyId, client.GetApplicablePolicies().Select(p => p.PolicyId));
				Assert.True(client.IsRegistered());

				// The agent is detached: no platform is known for the server's base URL.
				TestRegistry.Set(KnownServersKey, CoreManagementAgent.GetAmsBaseUrl(), null);
				Assert.False(client.IsRegistered());
				((IDisposable)client).Dispose();
			});
		}

		[Fact]
		public void AnAgentGetsTheAgentPoliciesCachedBeforeTheStart()
		{
			PolicyReadingAgent.Read.Reset();
			RunWithACachedPolicy(typeof(PolicyReadingAgent), (service, policyId) =>
			{
				Assert.True(PolicyReadingAgent.Read.Wait(TimeSpan.FromSeconds(10)));
				Assert.Contains(policyId, PolicyReadingAgent.PolicyIds);
			});
		}

		[Fact]
		public void RegisteringWithNoServerReportsTheFailure()
		{
			var prior = TestRegistry.Set(@"SOFTWARE\Policies\Elderen\AMS", "BaseUrl", $"https://127.0.0.1:9/ams-{Guid.NewGuid():N}/");
			try
			{
				var clientItems = new NoClientItems();
				var control = new LocalControl(clientItems, new AgentController(clientItems));

				Assert.True(control.Register());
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
