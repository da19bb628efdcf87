/*
 * Builds group-policy definitions from inline ADMX XML with XmlSerializer and pairs them with
 * setting values. GroupPolicyAgent.EvaluateGroupPolicySettings turns them into registry actions,
 * and the tests check those actions through Describe before ApplyAction runs them against HKLM and
 * again after. Each test sets up AgentResolver from AgentEnvironment's builder before it
 * evaluates, and some tests seed registry values first so the evaluation has existing state to
 * compare with. Every key the tests use lies under SOFTWARE\SecurityTests, and Dispose removes
 * that tree after each test, so seeded and written values do not carry into the next one.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Elderen.Agent;
using Elderen.Agent.GroupPolicy;
using Elderen.Agent.GroupPolicy.Handlers;
using Elderen.Agent.GroupPolicy.Handlers.Actions;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Elderen.Parameters;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.GroupPolicy
{
	/// <summary>Group-policy settings evaluated against the (emulated) HKLM registry into set/delete actions.</summary>
	public class GroupPolicyEvaluationTests : IDisposable
	{
		/// <summary>
		/// Policy P and its boolean write to this key, and the list and decimal elements use its
		/// List and Limits subkeys.
		/// </summary>
		private const string TestKey = @"SOFTWARE\SecurityTests\GroupPolicy";

		/// <summary>
		/// Policy P writes On in TestKey, and its boolean shares that key. The list and the decimal
		/// each name their own key, so the first test can tell which key each action targets.
		/// </summary>
		private const string Admx = @"<policyDefinitions xmlns='http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions'>
  <policies>
    <policy name='P' class='Machine' key='SOFTWARE\SecurityTests\GroupPolicy' valueName='On'>
      <elements>
        <boolean id='Feature' valueName='Feature' />
        <list id='Apps' key='SOFTWARE\SecurityTests\GroupPolicy\List' />
        <decimal id='Timeout' key='SOFTWARE\SecurityTests\GroupPolicy\Limits' valueName='Timeout' />
      </elements>
    </policy>
  </policies>
</policyDefinitions>";

		/// <summary>
		/// xUnit creates and disposes an instance per test, so this runs after each one. Passing
		/// false keeps it from throwing when a test made no key, and the tree also covers the
		/// GroupPolicyTwice key.
		/// </summary>
		public void Dispose()
		{
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\SecurityTests", false);
		}

		[Fact]
		public void SettingsPlanActionsThatChangeTheRegistryOnlyWhenApplied()
		{
			// Seeds the list key with one value the settings drop (Stale) and one they keep with
			// the same data (A=1). Creating this subkey also creates TestKey, which has no values
			// of its own.
			using (var list = Registry.LocalMachine.CreateSubKey(TestKey + @"\List"))
			{
				list.SetValue("Stale", "x");
				list.SetValue("A", "1");
			}
			using (var limits = Registry.LocalMachine.CreateSubKey(TestKey + @"\Limits"))
			{
				// An existing DWORD 30 that the ValueDelete setting must remove.
				limits.SetValue("Timeout", 30, RegistryValueKind.DWord);
			}
			var definition = new GroupPolicyDefinitionContract { PolicyDefinitions = (PolicyDefinitions)new XmlSerializer(typeof(PolicyDefinitions)).Deserialize(new StringReader(Admx)) };
			// Setting names follow the ADMX: the policy name alone enables P, and P:<element id>
			// addresses each element. The list setting carries value-name and data pairs.
			var settings = new GroupPolicySettingsContract
			{
				Settings = new ParameterValueCollection(new[]
				{
					new ParameterValue("P", true),
					new ParameterValue("P:Feature", true),
					new ParameterValue("P:Apps", new[] { new ParameterValue("A", "1"), new ParameterValue("B", "2") }),
					new ParameterValue("P:Timeout", new ValueDelete()),
				}),
			};

			// The agent's container as the service builds it, once the agent assembly is loaded.
			var builder = AgentEnvironment.Initialize();
			// Sets up the resolver from the built provider and the builder's service collection
			// before EvaluateGroupPolicySettings is called. Each test repeats this step, so none
			// of them depends on another test having run first.
			AgentResolver.Initialize(builder.Build().Services, builder.Services);
			// Evaluation only builds the action list. The empty-value check below shows nothing
			// has been written yet.
			var actions = GroupPolicyAgent.EvaluateGroupPolicySettings(definition, settings);

			// Planned only (what -WhatIf prints): the policy's DWORD 1, the boolean's DWORD 1, the stale
			// list entry deleted and the new one written (the unchanged "A" is left alone), and the
			// decimal deleted from its own key.
			Assert.Equal(new[] { "Set On DWord 1", "Set Feature DWord 1", "Delete Stale", "Set B String 2", "Delete Timeout" }, actions.Select(Describe));
			// TestKey exists only because the List subkey was created under it, so any value here
			// would have to come from evaluation writing early.
			Assert.Empty(Registry.LocalMachine.OpenSubKey(TestKey).GetValueNames());

			// Actions run in list order. The list's delete and set touch different value names, so
			// their order does not change the outcome.
			foreach (var action in actions)
			{
				action.ApplyAction();
			}

			// DWORD values read back as boxed ints, which is why the expected values are an object
			// array of 1s.
			Assert.Equal(new object[] { 1, 1 }, new[] { "On", "Feature" }.Select(n => Registry.LocalMachine.OpenSubKey(TestKey).GetValue(n)));
			// The names are sorted so the check does not depend on enumeration order. Stale is
			// gone and A is still there, untouched.
			Assert.Equal(new[] { "A", "B" }, Registry.LocalMachine.OpenSubKey(TestKey + @"\List").GetValueNames().OrderBy(n => n));
			// The Limits key itself stays; only its Timeout value is deleted.
			Assert.Empty(Registry.LocalMachine.OpenSubKey(TestKey + @"\Limits").GetValueNames());
		}

		[Fact]
		public void ADecimalSettingEqualToTheEnabledValueEnablesThePolicy()
		{
			// Q has no elements, so the whole result comes from comparing the setting with
			// enabledValue 7 and disabledValue 0.
			const string admx = @"<policyDefinitions xmlns='http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions'>
  <policies>
    <policy name='Q' class='Machine' key='SOFTWARE\SecurityTests\GroupPolicy' valueName='Q'>
      <enabledValue><decimal value='7' /></enabledValue>
      <disabledValue><decimal value='0' /></disabledValue>
    </policy>
  </policies>
</policyDefinitions>";
			var definition = new GroupPolicyDefinitionContract { PolicyDefinitions = (PolicyDefinitions)new XmlSerializer(typeof(PolicyDefinitions)).Deserialize(new StringReader(admx)) };
			// A setting for a policy the definition lacks gives no action and stops no other policy.
			var settings = new GroupPolicySettingsContract { Settings = new ParameterValueCollection(new[] { new ParameterValue("Q", new ValueDecimal { Value = 7 }), new ParameterValue("Missing", new ValueDecimal { Value = 1 }) }) };

			var builder = AgentEnvironment.Initialize();
			AgentResolver.Initialize(builder.Build().Services, builder.Services);

			// The setting's 7 matches enabledValue, so Q is written as DWORD 7. The Missing
			// setting adds nothing to the list.
			Assert.Equal(new[] { "Set Q DWord 7" }, GroupPolicyAgent.EvaluateGroupPolicySettings(definition, settings).Select(Describe));
		}

		[Fact]
		public void ASecondIdenticalSyncSucceedsAndLeavesTheSameValues()
		{
			// A separate key from TestKey, but still under SOFTWARE\SecurityTests, so Dispose
			// removes it.
			const string key = @"SOFTWARE\SecurityTests\GroupPolicyTwice";
			// S has a soft decimal and a required boolean, and D deletes its value when disabled.
			// N declares neither an enabled nor a disabled value and points at a key that nothing
			// creates beforehand.
			const string admx = @"<policyDefinitions xmlns='http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions'>
  <policies>
    <policy name='S' class='Machine' key='SOFTWARE\SecurityTests\GroupPolicyTwice'>
      <elements>
        <decimal id='Retries' valueName='Retries' soft='true' />
        <boolean id='Audit' valueName='Audit' required='true' />
      </elements>
    </policy>
    <policy name='D' class='Machine' key='SOFTWARE\SecurityTests\GroupPolicyTwice' valueName='Enabled'>
      <disabledValue><delete /></disabledValue>
    </policy>
    <policy name='N' class='Machine' key='SOFTWARE\SecurityTests\GroupPolicyTwice\Never' valueName='N' />
  </policies>
</policyDefinitions>";
			// Seeds Retries 5 for the soft element to keep, Audit 0 for the boolean to overwrite
			// and Enabled 1 for D to delete.
			using (var policyKey = Registry.LocalMachine.CreateSubKey(key))
			{
				policyKey.SetValue("Retries", 5, RegistryValueKind.DWord);
				policyKey.SetValue("Audit", 0, RegistryValueKind.DWord);
				policyKey.SetValue("Enabled", 1, RegistryValueKind.DWord);
			}
			var definition = new GroupPolicyDefinitionContract { PolicyDefinitions = (PolicyDefinitions)new XmlSerializer(typeof(PolicyDefinitions)).Deserialize(new StringReader(admx)) };
			// S:Retries asks for 3, which must not replace the existing 5.
			var settings = new GroupPolicySettingsContract
			{
				Settings = new ParameterValueCollection(new[]
				{
					new ParameterValue("S", true),
					new ParameterValue("S:Retries", 3),
					new ParameterValue("S:Audit", true),
					new ParameterValue("D", false),
					new ParameterValue("N", false),
				}),
			};
			var builder = AgentEnvironment.Initialize();
			AgentResolver.Initialize(builder.Build().Services, builder.Services);

			// The soft decimal keeps its existing 5, the required boolean is written as any boolean,
			// the deleted value stays absent, and the never-created key gets its disabled DWORD 0.
			for (var run = 0; run < 2; run++)
			{
				// The second pass evaluates against what the first pass wrote: Enabled is already
				// gone and Never already holds 0. Applying must still succeed and must give the
				// same state.
				foreach (var action in GroupPolicyAgent.EvaluateGroupPolicySettings(definition, settings))
				{
					action.ApplyAction();
				}
				// Enabled reads back as null because GetValue returns null for an absent value.
				Assert.Equal(new object[] { 5, 1, null }, new[] { "Retries", "Audit", "Enabled" }.Select(n => Registry.LocalMachine.OpenSubKey(key).GetValue(n)));
				// The ?. turns a missing Never key into null, so the equality fails instead of the
				// call throwing.
				Assert.Equal(0, Registry.LocalMachine.OpenSubKey(key + @"\Never")?.GetValue("N"));
			}
		}

		[Fact]
		public void ValuesTheElementCannotHoldAreRefused()
		{
			// Each call below passes this key, with null as the second argument, and each one is
			// expected to throw.
			var policyKey = Registry.LocalMachine.CreateSubKey(TestKey);
			IElementHandler decimals = new DecimalElementHandler();
			var timeout = new DecimalElement { ValueName = "Timeout" };
			// A negative double is refused with NotImplementedException.
			Assert.Throws<NotImplementedException>(() => decimals.ProcessElement(timeout, null, policyKey, -1.0));
			// Given as a string, 5000000000 is above UInt32.MaxValue (4294967295), and it is
			// refused with the same exception type.
			Assert.Throws<NotImplementedException>(() => decimals.ProcessElement(timeout, null, policyKey, "5000000000"));
			// A boolean element given a null value throws InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => new BooleanElementHandler().ProcessElement(new BooleanElement(), null, policyKey, null));
			// The enumeration's only item has the display name On, so Off matches nothing.
			var onOff = new EnumerationElement { Item = new[] { new EnumerationElementItem { DisplayName = "On" } } };
			Assert.Throws<InvalidOperationException>(() => new EnumerationElementHandler().ProcessElement(onOff, null, policyKey, "Off"));
		}

		/// <summary>
		/// Renders an action as "Set name kind value" or "Delete name". Any action that is not a
		/// SetRegistryValueAction is cast to DeleteRegistryAction, so a third action type would
		/// throw InvalidCastException here.
		/// </summary>
		private static string Describe(IGroupPolicyAction action)
		{
			return action is SetRegistryValueAction set
				? $"Set {set.ValueName} {set.Kind} {set.Value}"
				: "Delete " + ((DeleteRegistryAction)action).ValueName;
		}
	}
}
