/*
 * Exercises the application-control agent end to end. RunAgentWith builds the host container with
 * a fake client-item cache, raises one policy item, then runs the agent on a background task.
 * SpinWait polls a predicate until it holds, and the agent is then cancelled and awaited.
 * ElderenFilters opens a firewall engine session and counts the filters the agent's provider owns
 * at the IPv4 and IPv6 connect-authorization layers. One test checks the filter count for a deny
 * policy and for an unrelated item; the other checks the registry value a config policy writes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elderen.Agent;
using Elderen.Agent.ApplicationControl;
using Elderen.Data.Contracts.Agent.ApplicationControl.Policies;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Extensions;
using Elderen.Wfp;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Xunit;
using RaisingClientItems = Security.Tests.Agent.ConfigurationAgentTests.ClientItems;

namespace Security.Tests.ApplicationControl
{
	/// <summary>The application-control agent turns the network-filter policies it is given into WFP filters, and runs its configurators on its config policy.</summary>
	public class NetworkFilterTests
	{
		private static int ElderenFilters()
		{
			var engine = FirewallEngine.Open("Test", SessionFlags.None);
			// Only filters under ElderenProvider in the two ALE connect layers count, so a deny
			// policy with IpV4 and IpV6 both set gives 1 + 1 = 2.
			return engine.EnumFilters(ApplicationControlAgent.ElderenProvider, Layers.AleAuthConnectV4).Count()
				+ engine.EnumFilters(ApplicationControlAgent.ElderenProvider, Layers.AleAuthConnectV6).Count();
		}

		/// <summary>Runs the agent as the host does, with the policy already known to its controller, until done holds.</summary>
		private static void RunAgentWith(Guid subTypeId, IClientItemContract contract, Func<bool> done)
		{
			var clientItems = new RaisingClientItems();
			var builder = AgentEnvironment.Initialize();
			builder.Services.AddSingleton<IClientItemsManager>(clientItems);
			// The resolver gets both the built provider and the service collection, the same pair
			// the host hands it.
			AgentResolver.Initialize(builder.Build().Services, builder.Services);
			var policy = new ClientItem(Guid.NewGuid(), ClientItemTypes.AgentPolicyId, subTypeId, Guid.NewGuid(), contract.DataContractSerialize(), "h");
			var controller = new AgentController(clientItems);
			// The item is raised before the agent starts, so the controller already holds it when
			// the agent subscribes.
			clientItems.Raise(policy);
			using (var cancellation = new CancellationTokenSource())
			{
				// The agent gets the known policy when it subscribes, on its own task.
				var agent = Task.Run(() => new ApplicationControlAgent().Run(controller, cancellation.Token));
				try
				{
					// SpinUntil returns false once 10 seconds pass without done holding, which
					// fails the test.
					Assert.True(SpinWait.SpinUntil(done, TimeSpan.FromSeconds(10)));
				}
				finally
				{
					// Cancel comes before Wait; Wait rethrows any exception from the agent's task,
					// wrapped in an AggregateException.
					cancellation.Cancel();
					agent.Wait();
				}
			}
		}

		[Fact]
		public void ADenyPolicyLeavesOneFilterPerAddressFamilyAndNoPolicyLeavesNone()
		{
			var deny = new NetworkFilterPolicyContract { ItemId = Guid.NewGuid(), Name = "Test deny", ApplicationClassification = "2", IsDeny = true, IpV4 = true, IpV6 = true };
			RunAgentWith(ClientItemSubTypes.Policy.ApplicationControlNetworkFilterId, deny, () => ElderenFilters() == 2);
			// A random subtype id matches no policy type, so the second run must end with none of
			// the agent's filters left at either layer.
			RunAgentWith(Guid.NewGuid(), new NetworkFilterPolicyContract(), () => ElderenFilters() == 0);
		}

		[Fact]
		public void TheConfiguratorsOfAConfigPolicyRunAndWriteTheJitDuration()
		{
			const string amsPolicyKey = @"SOFTWARE\Policies\Elderen\AMS";
			// Set returns the value the key held before; the finally block writes it back.
			var prior = TestRegistry.Set(amsPolicyKey, "DefaultJitDurationSec", null);
			try
			{
				var config = new ApplicationControlConfigPolicyContract { ItemId = Guid.NewGuid(), JITOneTimeDurationInMinutes = 15 };
				// 15 minutes × 60 = 900 seconds, and the value is compared as the string "900".
				RunAgentWith(ClientItemSubTypes.Policy.ApplicationControlConfigPolicyId, config,
					() => Registry.LocalMachine.OpenSubKey(amsPolicyKey)?.GetValue("DefaultJitDurationSec") as string == "900");
			}
			finally
			{
				TestRegistry.Set(amsPolicyKey, "DefaultJitDurationSec", prior);
			}
		}
	}
}
