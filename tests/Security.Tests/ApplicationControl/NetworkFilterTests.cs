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
using Xunit;
using RaisingClientItems = Security.Tests.Agent.ConfigurationAgentTests.ClientItems;

namespace Security.Tests.ApplicationControl
{
	/// <summary>J09: the application-control agent turns the network-filter policies it is given into WFP filters.</summary>
	public class NetworkFilterTests
	{
		private static int ElderenFilters()
		{
			var engine = FirewallEngine.Open("J09 test", SessionFlags.None);
			return engine.EnumFilters(ApplicationControlAgent.ElderenProvider, Layers.AleAuthConnectV4).Count()
				+ engine.EnumFilters(ApplicationControlAgent.ElderenProvider, Layers.AleAuthConnectV6).Count();
		}

		/// <summary>Runs the agent as the host does, with the policy already known to its controller, until the filters number expected.</summary>
		private static void RunAgentWith(Guid subTypeId, IClientItemContract contract, int expected)
		{
			var clientItems = new RaisingClientItems();
			var builder = AgentEnvironment.Initialize();
			builder.Services.AddSingleton<IClientItemsManager>(clientItems);
			AgentResolver.Initialize(builder.Build().Services, builder.Services);
			var policy = new ClientItem(Guid.NewGuid(), ClientItemTypes.AgentPolicyId, subTypeId, Guid.NewGuid(), contract.DataContractSerialize(), "h");
			var controller = new AgentController(clientItems);
			clientItems.Raise(policy);
			using (var cancellation = new CancellationTokenSource())
			{
				// The agent gets the known policy when it subscribes, on its own task.
				var agent = Task.Run(() => new ApplicationControlAgent().Run(controller, cancellation.Token));
				try
				{
					Assert.True(SpinWait.SpinUntil(() => ElderenFilters() == expected, TimeSpan.FromSeconds(10)));
				}
				finally
				{
					cancellation.Cancel();
					agent.Wait();
				}
			}
		}

		[Fact]
		public void ADenyPolicyLeavesOneFilterPerAddressFamilyAndNoPolicyLeavesNone()
		{
			var deny = new NetworkFilterPolicyContract { ItemId = Guid.NewGuid(), Name = "J09 deny", ApplicationClassification = "2", IsDeny = true, IpV4 = true, IpV6 = true };
			RunAgentWith(ClientItemSubTypes.Policy.ApplicationControlNetworkFilterId, deny, 2);
			RunAgentWith(Guid.NewGuid(), new NetworkFilterPolicyContract(), 0);
		}
	}
}
