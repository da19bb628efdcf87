/*
 * Round-trips data contracts through a ClientItem. Each contract is serialized into the item's
 * XML, the item itself is serialized, parsed with XElement and deserialized, and InnerContract
 * must come back as the same type. The tests then check derived types, unset nullable settings,
 * collections, and the legacy client XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Elderen.Data.Contracts.Agent.ApplicationControl.Policies;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.FileInventory.Filters;
using Elderen.Data.Contracts.Agent.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Elderen.Extensions;
using Elderen.Parameters;
using Elderen.TaskScheduler;
using Xunit;
using Zendedex.Data.Contracts.Agent;

namespace Security.Tests.Contracts
{
	/// <summary>Client items carry the data contracts of the Elderen.Data.Contracts assemblies.</summary>
	public class ClientItemContractTests
	{
		/// <summary>The item travels as a ClientItem and its InnerContract is read back by its XML root.</summary>
		private static T RoundTrip<T>(T contract) where T : class, IClientItemContract
		{
			// The three random ids and the hash play no part in any assertion.
			var item = new ClientItem(contract.ItemId, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), contract.DataContractSerialize(), "hash");
			var received = (ClientItem)System.Xml.Linq.XElement.Parse(item.DataContractSerialize()).DataContractDeserialize(true);
			// IsType requires the exact type T, not a subtype, and returns the value already cast.
			return Assert.IsType<T>(received.InnerContract);
		}

		[Fact]
		public void ScheduledCommandKeepsItsSettingsAndDerivedTriggers()
		{
			var sent = new RemoteScheduledClientCommandContract
			{
				ItemId = Guid.NewGuid(),
				Settings = new TaskSettings { RestartCount = 3, IdleSettings = new IdleSettings { StopOnIdleEnd = false } },
				Triggers = new ObservableCollection<Trigger> { new DailyTrigger { DaysInterval = 2 } },
			};

			var back = RoundTrip(sent);

			Assert.Equal(3, back.Settings.RestartCount);
			// Hidden was never set and must stay null rather than take a default.
			Assert.Null(back.Settings.Hidden);
			Assert.False(back.Settings.IdleSettings.StopOnIdleEnd);
			// The DailyTrigger, a derived type in a Trigger collection, must come back as a
			// DailyTrigger.
			Assert.Equal(2, Assert.IsType<DailyTrigger>(Assert.Single(back.Triggers)).DaysInterval);
		}

		[Fact]
		public void ApplicationControlPolicyKeepsItsItemIds()
		{
			var actionId = Guid.NewGuid();
			var sent = new ApplicationControlPolicyContract { ItemId = Guid.NewGuid(), Name = "p" };
			sent.ApplicationActionIds.Add(actionId);

			var back = RoundTrip(sent);

			Assert.Equal(actionId, Assert.Single(back.ApplicationActionIds));
			// The unset collection comes back empty, not null; Assert.Empty would throw on null.
			Assert.Empty(back.ManditoryFilterIds);
			// The legacy XML nests each action id in an itemId element under applicationActions.
			Assert.Contains("<applicationActions><itemId>" + actionId + "</itemId></applicationActions>", back.GetLegacyClientXml());
		}

		[Fact]
		public void FileHashFilterKeepsItsHashesPerAlgorithm()
		{
			var algorithmId = Guid.NewGuid();
			var sent = new FileHashFilterContract
			{
				ItemId = Guid.NewGuid(),
				Hashes = new AlgorithmIdAndHashesCollection { new AlgorithmIdAndHashes { AlgorithmId = algorithmId, HashesBase64 = new[] { "qg==" } } },
			};

			var back = RoundTrip(sent);

			Assert.Equal("qg==", Assert.Single(Assert.Single(back.Hashes).HashesBase64));
			// The legacy XML nests each hash in a v element under hashesBase64, after the
			// algorithmId.
			Assert.Contains("<algorithmId>" + algorithmId + "</algorithmId><hashesBase64><v>qg==</v>", back.GetLegacyClientXml());
		}

		[Fact]
		public void GroupPolicyDefinitionKeepsDerivedElementsAndValueChoices()
		{
			var sent = new GroupPolicyDefinitionContract
			{
				ItemId = Guid.NewGuid(),
				PolicyDefinitions = new PolicyDefinitions
				{
					Policies = new List<PolicyDefinition>
					{
						new PolicyDefinition
						{
							// The enabled and disabled values are different value subtypes, and
							// the element is a derived Element, so all three test polymorphic
							// serialization.
							Name = "p",
							Class = PolicyClass.Machine,
							EnabledValue = new GroupPolicyValue { Value = new ValueDecimal { Value = 1 } },
							DisabledValue = new GroupPolicyValue { Value = new ValueDelete() },
							Elements = new List<Element> { new DecimalElement { Id = "d", MaxValue = 5 } },
						},
					},
				},
			};

			var policy = Assert.Single(RoundTrip(sent).PolicyDefinitions.Policies);

			// The value comes back as an unsigned integer, so the expected values are written as
			// 1u and 5u.
			Assert.Equal(1u, Assert.IsType<ValueDecimal>(policy.EnabledValue.Value).Value);
			Assert.IsType<ValueDelete>(policy.DisabledValue.Value);
			Assert.Equal(5u, Assert.IsType<DecimalElement>(Assert.Single(policy.Elements)).MaxValue);
		}

		[Fact]
		public void GroupPolicySettingsKeepDecimalAndListValues()
		{
			var sent = new GroupPolicySettingsContract
			{
				ItemId = Guid.NewGuid(),
				Settings = new ParameterValueCollection(new[]
				{
					new ParameterValue("P:Timeout", new ValueDecimal { Value = 30 }),
					new ParameterValue("P:Apps", new[] { new ParameterValue("A", "1") }),
				}),
			};

			var back = RoundTrip(sent).Settings;

			// Settings are looked up by name; the list setting comes back as a ParameterValue
			// array.
			Assert.Equal(30u, Assert.IsType<ValueDecimal>(back["P:Timeout"].Value).Value);
			Assert.Equal("1", Assert.Single(Assert.IsType<ParameterValue[]>(back["P:Apps"].Value)).Value);
		}
	}
}
