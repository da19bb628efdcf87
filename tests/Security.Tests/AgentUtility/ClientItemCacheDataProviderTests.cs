/*
 * Checks what ClientItemCacheDataProvider lists from a client-item cache. A cached command and a
 * cached policy go in, but only the command comes out as a row, because the local control it asks
 * reports no applicable policies. That local control is a RealProxy that answers only
 * GetApplicablePolicies, with an empty array, and fails the test on any other call.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Elderen.Agent;
using Elderen.Agent.ClientItems;
using Elderen.Agent.Services;
using Elderen.Data.Contracts.Agent.ClientItems;
using Security.Tests.ClientItems;
using Xunit;
using Zendedex.Agent.Util;

namespace Security.Tests.AgentUtility
{
	/// <summary>The Agent Utility's listing of the client-item cache.</summary>
	public class ClientItemCacheDataProviderTests
	{
		/// <summary>
		/// Items with this type id are the ones the test expects to see listed under the type
		/// "Agent Commands".
		/// </summary>
		private static readonly Guid AgentCommandsCategoryId = new Guid("B78345F7-E743-404B-AB73-C25B8D410FEE");

		[Fact]
		public void ListsCachedItemsByCategoryAndOnlyTheApplicablePolicies()
		{
			using (var cache = new TestClientItemCache("test-" + Guid.NewGuid().ToString("N")))
			{
				var command = new ClientItem(Guid.NewGuid(), AgentCommandsCategoryId, Guid.Empty, Guid.Empty, "<Command xmlns=\"urn:test\"><Name>Test Command</Name></Command>", "hash-1");
				var policy = new ClientItem(Guid.NewGuid(), UtilConstants.AgentPoliciesCategoryId, Guid.Empty, Guid.Empty, "<Policy xmlns=\"urn:test\"><Name>Test Policy</Name></Policy>", "hash-2");
				Assert.True(cache.Manager.ClientDb.SetClientItems(new[] { command, policy }, true));

				// The agent service applies no policy, so the cached policy is left out.
				var provider = new ClientItemCacheDataProvider(new ManagerProvider { ClientItemManager = cache.Manager }, new LocalControlProvider());
				var rows = provider.LoadClientItemData().Rows.Cast<DataRow>().ToList();

				var row = Assert.Single(rows);
				Assert.Equal("Agent Commands", row[ClientItemCacheDataProvider.GridColumnType]);
				Assert.Equal("Test Command", row[ClientItemCacheDataProvider.GridColumnName]);
				// An item that was just cached is expected not to need an update.
				Assert.Equal(ClientItemCacheDataProvider.UpdateRequiredFalse, row[ClientItemCacheDataProvider.GridColumnUpdateRequired]);
				Assert.Equal(command.ItemId, row[ClientItemCacheDataProvider.GridColumnItemId]);
			}
		}

		private sealed class ManagerProvider : IClientItemManagerProvider
		{
			public ClientItemManager ClientItemManager { get; set; }
		}

		/// <summary>A local agent service that applies no policy.</summary>
		private sealed class LocalControlProvider : RealProxy, ILocalControlProvider
		{
			/// <summary>
			/// The proxy poses as ILocalControl; every call on its transparent proxy arrives at
			/// Invoke.
			/// </summary>
			public LocalControlProvider() : base(typeof(ILocalControl)) { }

			public ILocalControl LocalControl => (ILocalControl)GetTransparentProxy();

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				Assert.Equal(nameof(ILocalControl.GetApplicablePolicies), call.MethodName);
				// Returns an empty ApplicablePolicy array with no out arguments, carrying the
				// caller's call context back.
				return new ReturnMessage(new ApplicablePolicy[0], null, 0, call.LogicalCallContext, call);
			}
		}
	}
}
