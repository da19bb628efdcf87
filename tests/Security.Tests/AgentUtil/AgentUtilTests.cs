using System;
using System.IO;
using System.Reflection;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Security.Tests.ClientItems;
using Xunit;

namespace Security.Tests.AgentUtil
{
	/// <summary>AgentUtil.exe's command dispatch over the agent host's client-item cache.</summary>
	public class AgentUtilTests
	{
		private const string BaseUrl = "https://agentutil.example.test/ams/";

		[Fact]
		public void ClientItemSummaryCountsAndListsTheCachedItems()
		{
			// AgentUtil reads the default cache: the one named by the platform the agent is attached to.
			using (var cache = TestClientItemCache.Attached(BaseUrl))
			{
				var policy = new ClientItem(Guid.NewGuid(), ClientItemTypes.AgentPolicyId, Guid.Empty, Guid.Empty, "<Policy xmlns=\"urn:test\" />", "hash-Test");
				Assert.True(cache.Manager.ClientDb.SetClientItems(new[] { policy }, true));

				var output = RunAgentUtil("clientitemsummary");

				Assert.Contains("0 agent commands", output);
				Assert.Contains("1 agent policies", output);
				// An item whose contract does not read is listed under the name "unknown".
				Assert.Contains($"Agent Policy\t{policy.ItemId}\tunknown", output);
			}
		}

		private static string RunAgentUtil(params string[] args)
		{
			var priorOut = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				Type.GetType("AgentUtil.Program, AgentUtil", true).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
			}
			finally
			{
				Console.SetOut(priorOut);
			}
			return output.ToString();
		}
	}
}
