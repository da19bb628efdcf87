/*
 * Runs Invoke-ScheduledCommand in an in-process PowerShell. The cmdlet reads from an Items cache
 * that the test registers on AgentResolver. The scheduled item names a command item through
 * ClientCommandId, and the tests expect the cmdlet to run that command with the scheduled item's
 * input parameters. GetScheduledProbe stores what it receives in static fields for the first test
 * to check. The second test runs the group-policy sync and reads back the registry values it
 * writes. Both tests set DisableTaskExecutorDelay to 1 around the call and restore the prior value
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Xml.Serialization;
using Elderen.Agent;
using Elderen.Agent.Automation;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Extensions;
using Elderen.Parameters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Security.Tests.ClientItems;
using Xunit;

namespace Security.Tests.Automation
{
	/// <summary>Invoke-ScheduledCommand runs the command a scheduled client item names.</summary>
	public class InvokeScheduledCommandTests
	{
		[Fact]
		public void RunsTheItemsCommandWithItsParametersAndItemId()
		{
			var command = new AgentPowershellCommandContract { ItemId = Guid.NewGuid(), Command = "Get-ScheduledProbe" };
			var scheduled = new RemoteScheduledClientCommandContract { ItemId = Guid.NewGuid(), ClientCommandId = command.ItemId };
			scheduled.InputParameterValues.Add(new ParameterValue("Value", "hello"));
			// Both contracts are filed under their own item ids, so the cmdlet can look up the
			// scheduled item and then its command.
			var items = new Items { [scheduled.ItemId] = scheduled, [command.ItemId] = command };
			// No service collection is passed here; only the second test hands one over, for the
			// group-policy module.
			AgentResolver.Initialize(new ServiceCollection().AddSingleton<IClientItemsManager>(items).BuildServiceProvider(), null);

			var prior = TestRegistry.Set(@"SOFTWARE\Elderen\Agent", "DisableTaskExecutorDelay", 1);
			try
			{
				PowerShell.Create().AddCommand("Invoke-ScheduledCommand").AddParameter("ItemId", scheduled.ItemId).Invoke();
			}
			finally
			{
				TestRegistry.Set(@"SOFTWARE\Elderen\Agent", "DisableTaskExecutorDelay", prior);
			}

			// These are the statics GetScheduledProbe set in ProcessRecord while the cmdlet ran.
			Assert.Equal("hello", GetScheduledProbe.Text);
			// The probe must see the scheduled item's id, not the command item's id.
			Assert.Equal(scheduled.ItemId.ToString(), GetScheduledProbe.ItemId);
		}

		[Fact]
		public void AScheduledGroupPolicySyncWritesTheSettingsElementValues()
		{
			const string admx = @"<policyDefinitions xmlns='http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions'>
  <policies>
    <policy name='P' class='Machine' key='SOFTWARE\SecurityTests\ScheduledPolicy' valueName='On'>
      <elements><boolean id='Feature' valueName='Feature' /></elements>
    </policy>
  </policies>
</policyDefinitions>";
			// The ADMX declares one machine policy P with registry value On under
			// SecurityTests\ScheduledPolicy, plus a boolean element Feature.
			var definition = new GroupPolicyDefinitionContract { ItemId = Guid.NewGuid(), PolicyDefinitions = (PolicyDefinitions)new XmlSerializer(typeof(PolicyDefinitions)).Deserialize(new StringReader(admx)) };
			var settings = new GroupPolicySettingsContract { ItemId = Guid.NewGuid(), GroupPolicyDefinitionId = definition.ItemId };
			// "P" turns the policy itself on; "P:Feature" sets the element, named as
			// policy:element.
			settings.Settings = new ParameterValueCollection(new[] { new ParameterValue("P", true), new ParameterValue("P:Feature", true) });
			var command = new AgentPowershellCommandContract { ItemId = Guid.NewGuid(), Module = "Elderen.Agent.GroupPolicy", Command = "Sync-GroupPolicySetting" };
			var scheduled = new RemoteScheduledClientCommandContract { ItemId = Guid.NewGuid(), ClientCommandId = command.ItemId };
			scheduled.InputParameterValues.Add(new ParameterValue("GroupPolicySettingId", settings.ItemId));
			var items = new Items { [scheduled.ItemId] = scheduled, [command.ItemId] = command, [settings.ItemId] = settings, [definition.ItemId] = definition };
			// As TaskExecutor has it: the resolver is built (with its registrations) before the group-policy module loads.
			var services = new ServiceCollection().AddSingleton<IClientItemsManager>(items);
			AgentResolver.Initialize(services.BuildServiceProvider(), services);

			var prior = TestRegistry.Set(@"SOFTWARE\Elderen\Agent", "DisableTaskExecutorDelay", 1);
			try
			{
				PowerShell.Create().AddCommand("Invoke-ScheduledCommand").AddParameter("ItemId", scheduled.ItemId).Invoke();
				using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SecurityTests\ScheduledPolicy"))
				{
					// Both values must come back as the integer 1: the policy's On value and the
					// true boolean element.
					Assert.Equal(new object[] { 1, 1 }, new[] { "On", "Feature" }.Select(n => key.GetValue(n)));
				}
			}
			finally
			{
				TestRegistry.Set(@"SOFTWARE\Elderen\Agent", "DisableTaskExecutorDelay", prior);
				// Passing false makes the delete quiet if the key was never created.
				Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\SecurityTests", false);
			}
		}

		/// <summary>The client-item cache: the contracts by item id.</summary>
		private sealed class Items : TestClientItemsManager
		{
			/// <summary>
			/// Contracts by item id; the indexer only writes into this map.
			/// </summary>
			private readonly Dictionary<Guid, IClientItemContract> _contracts = new Dictionary<Guid, IClientItemContract>();
			public IClientItemContract this[Guid itemId] { set { _contracts[itemId] = value; } }
			/// <summary>
			/// Wraps the stored contract's serialized XML in a ClientItem with empty type, subtype
			/// and class ids. An id that was never added throws KeyNotFoundException.
			/// </summary>
			public override ClientItem GetRawClientItem(Guid itemId) => new ClientItem(itemId, Guid.Empty, Guid.Empty, Guid.Empty, _contracts[itemId].DataContractSerialize(), "h");
			/// <summary>
			/// Overriding both overloads keeps the base version, which throws, from being reached.
			/// </summary>
			public override ClientItem GetRawClientItem(Guid itemId, bool allowUpdate) => GetRawClientItem(itemId);
			/// <summary>
			/// Every interest registration reports success, so the cmdlet never waits on a
			/// download.
			/// </summary>
			public override bool RegisterInterest(Guid itemId) => true;
		}
	}

	/// <summary>The command the scheduled item runs: records what it was given.</summary>
	[Cmdlet("Get", "ScheduledProbe")]
	public sealed class GetScheduledProbe : PSCmdlet
	{
		/// <summary>
		/// Static, so the values outlive the cmdlet instance that PowerShell creates and discards.
		/// </summary>
		internal static string Text;
		internal static string ItemId;

		[Parameter]
		public string Value { get; set; }

		protected override void ProcessRecord()
		{
			Text = Value;
			// ?. yields null when the session variable is not set.
			ItemId = SessionState.PSVariable.GetValue(BaseElderenAgentPSCmdlet.PSVarName_InternalItemId)?.ToString();
		}
	}
}
