using System;
using System.Collections.Generic;
using System.Management.Automation;
using Elderen.Agent;
using Elderen.Agent.Automation;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Extensions;
using Elderen.Parameters;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Security.Tests.Automation
{
	/// <summary>J22/J04: Invoke-ScheduledCommand runs the command a scheduled client item names.</summary>
	[Collection("AgentResolver")]
	public class InvokeScheduledCommandTests
	{
		[Fact]
		public void RunsTheItemsCommandWithItsParametersAndItemId()
		{
			var command = new AgentPowershellCommandContract { ItemId = Guid.NewGuid(), Command = "Get-ScheduledProbe" };
			var scheduled = new RemoteScheduledClientCommandContract { ItemId = Guid.NewGuid(), ClientCommandId = command.ItemId };
			scheduled.InputParameterValues.Add(new ParameterValue("Value", "hello"));
			var items = new Items { [scheduled.ItemId] = scheduled, [command.ItemId] = command };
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

			Assert.Equal("hello", GetScheduledProbe.Text);
			Assert.Equal(scheduled.ItemId.ToString(), GetScheduledProbe.ItemId);
		}

		/// <summary>The client-item cache: the contracts by item id.</summary>
		private sealed class Items : Dictionary<Guid, IClientItemContract>, IClientItemsManager
		{
			public event ClientItemsChangedEventHandler ClientItemsChanged { add { } remove { } }
			public ClientItem GetRawClientItem(Guid itemId) => new ClientItem(itemId, Guid.Empty, Guid.Empty, Guid.Empty, this[itemId].DataContractSerialize(), "h");
			public ClientItem GetRawClientItem(Guid itemId, bool allowUpdate) => GetRawClientItem(itemId);
			public bool RegisterInterest(Guid itemId) => true;
			public IClientItem GetComClientItem(Guid itemId) => throw new NotSupportedException();
			public IClientItem GetComClientItem(Guid itemId, bool allowUpdate) => throw new NotSupportedException();
			public bool RegisterInterest(Guid itemId, Guid typeId, string serverHash) => throw new NotSupportedException();
			public ICollection<ClientItem> RefreshClientItems() => throw new NotSupportedException();
			public ICollection<ClientItem> RefreshClientItems(Guid categoryId) => throw new NotSupportedException();
			public ICollection<ClientItem> RefreshClientItems(Guid categoryId, Guid subCategoryId) => throw new NotSupportedException();
			public ICollection<ClientItem> UpdateNeededClientItems() => throw new NotSupportedException();
			public bool SetEncryptedClientPassword(Guid userId, string passwordHash, string encryptedPassword) => throw new NotSupportedException();
			public string GetClientPasswordHash(Guid userId) => throw new NotSupportedException();
			public string GetEncryptedClientPassword(Guid userId) => throw new NotSupportedException();
		}
	}

	/// <summary>The command the scheduled item runs: records what it was given.</summary>
	[Cmdlet("Get", "ScheduledProbe")]
	public sealed class GetScheduledProbe : PSCmdlet
	{
		internal static string Text;
		internal static string ItemId;

		[Parameter]
		public string Value { get; set; }

		protected override void ProcessRecord()
		{
			Text = Value;
			ItemId = SessionState.PSVariable.GetValue(BaseElderenAgentPSCmdlet.PSVarName_InternalItemId)?.ToString();
		}
	}
}
