/*
 * Checks that AgentRegistrationCallback, told that policies changed, registers interest in each
 * changed policy with its own hash and then asks the client-item manager to fetch what is needed.
 * A recording manager logs each call as a string, so the test compares the exact call sequence,
 * order included.
 */
using System;
using System.Collections.Generic;
using Elderen.Agent.Services.AgentRegistration;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Security.Tests.ClientItems;
using Xunit;

namespace Security.Tests.Agent
{
	/// <summary>What the management server calls back (IAgentRegistrationCallback).</summary>
	public class AgentRegistrationCallbackTests
	{
		/// <summary>
		/// Overrides only the two calls the callback is expected to make, logging each one with its
		/// arguments so that order and values can be compared as plain strings.
		/// </summary>
		private sealed class RecordingClientItems : TestClientItemsManager
		{
			public readonly List<string> Calls = new List<string>();

			public override bool RegisterInterest(Guid itemId, Guid typeId, string serverHash)
			{
				Calls.Add($"RegisterInterest {itemId} {typeId} {serverHash}");
				return true;
			}

			public override ICollection<ClientItem> UpdateNeededClientItems()
			{
				Calls.Add("UpdateNeededClientItems");
				// An empty list means nothing was fetched; the test checks only that the call was
				// made.
				return new List<ClientItem>();
			}
		}

		[Fact]
		public void ChangedPoliciesAreMarkedWithTheirHashesThenFetched()
		{
			var clientItems = new RecordingClientItems();
			var first = new ClientItemDigest { ItemId = Guid.NewGuid(), Hash = "h1" };
			var second = new ClientItemDigest { ItemId = Guid.NewGuid(), Hash = "h2" };

			new AgentRegistrationCallback(clientItems).OnApplicablePolicyChange(new[] { first, second });

			// Each digest's hash must be passed with the agent-policy type id, in input order, and
			// the fetch must come once, after both registrations.
			Assert.Equal(new[]
			{
				$"RegisterInterest {first.ItemId} {ClientItemTypes.AgentPolicyId} h1",
				$"RegisterInterest {second.ItemId} {ClientItemTypes.AgentPolicyId} h2",
				"UpdateNeededClientItems",
			}, clientItems.Calls);
		}
	}
}
