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

		/// <summary>Runs the agent as the host does and serves it the policy until the filters number expected.</summary>
		private static void RunAgentWith(Guid subTypeId, IClientItemContract contract, int expected)
		{
			var clientItems = new RaisingClientItems();
			var builder = AgentEnvironment.Initialize();
			builder.Services.AddSingleton<IClientItemsManager>(clientItems);
			AgentResolver.Initialize(builder.Build().Services, builder.Services);
			var policy = new ClientItem(Guid.NewGuid(), ClientItemTypes.AgentPolicyId, subTypeId, Guid.NewGuid(), contract.DataContractSerialize(), "h");
			using (var cancellation = new CancellationTokenSource())
			{
				var agent = Task.Run(() => new ApplicationControlAgent().Run(new AgentController(clientItems), cancellation.Token));
				try
				{
					// The agent subscribes on its own task, so the change is repeated until seen.
					for (int i = 0; i < 50 && ElderenFilters() != expected; i++)
					{
						clientItems.Raise(policy);
						Thread.Sleep(100);
					}
					Assert.Equal(expected, ElderenFilters());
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
