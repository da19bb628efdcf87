using System;
using System.Collections.Generic;
using System.Linq;
using Elderen.Agent.GroupPolicy.Handlers;
using Elderen.Agent.GroupPolicy.Handlers.Actions;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Elderen.Parameters;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.GroupPolicy
{
	/// <summary>J11: policy elements evaluated against the (emulated) HKLM registry into set/delete actions.</summary>
	public class ElementHandlerTests : IDisposable
	{
		private const string TestKey = @"SOFTWARE\SecurityTests\GroupPolicy";
		private readonly RegistryKey _policyKey = Registry.LocalMachine.CreateSubKey(TestKey);

		public void Dispose()
		{
			_policyKey.Dispose();
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\SecurityTests", false);
		}

		private IList<IGroupPolicyAction> Process(IElementHandler handler, Element element, object value)
		{
			return handler.ProcessElement(element, new PolicyDefinition(), _policyKey, value);
		}

		[Fact]
		public void ElementsPlanActionsThatChangeTheRegistryOnlyWhenApplied()
		{
			using (var list = Registry.LocalMachine.CreateSubKey(TestKey + @"\List"))
			{
				list.SetValue("Stale", "x");
				list.SetValue("A", "1");
			}
			using (var limits = Registry.LocalMachine.CreateSubKey(TestKey + @"\Limits"))
			{
				limits.SetValue("Timeout", 30, RegistryValueKind.DWord);
			}

			var actions = new List<IGroupPolicyAction>();
			actions.AddRange(Process(new BooleanElementHandler(), new BooleanElement { ValueName = "Feature" }, true));
			actions.AddRange(Process(new ListElementHandler(), new ListElement { Key = TestKey + @"\List" }, new[] { new ParameterValue("A", "1"), new ParameterValue("B", "2") }));
			actions.AddRange(Process(new DecimalElementHandler(), new DecimalElement { Key = TestKey + @"\Limits", ValueName = "Timeout" }, new ValueDelete()));

			// Planned only (what -WhatIf prints): a DWORD 1, the stale list entry deleted, the new one
			// written (the unchanged "A" is left alone), and the decimal deleted from its own key.
			Assert.Equal(new[] { "Set Feature DWord 1", "Delete Stale", "Set B String 2", "Delete Timeout" }, actions.Select(Describe));
			Assert.Null(_policyKey.GetValue("Feature"));

			actions.ForEach(a => a.ApplyAction());

			Assert.Equal(1, _policyKey.GetValue("Feature"));
			using (var list = Registry.LocalMachine.OpenSubKey(TestKey + @"\List"))
			{
				Assert.Equal(new[] { "A", "B" }, list.GetValueNames().OrderBy(n => n));
			}
			using (var limits = Registry.LocalMachine.OpenSubKey(TestKey + @"\Limits"))
			{
				Assert.Empty(limits.GetValueNames());
			}
		}

		[Fact]
		public void ValuesTheElementCannotHoldAreRefused()
		{
			var timeout = new DecimalElement { ValueName = "Timeout" };
			Assert.Throws<NotImplementedException>(() => Process(new DecimalElementHandler(), timeout, -1.0));
			Assert.Throws<NotImplementedException>(() => Process(new DecimalElementHandler(), timeout, "5000000000"));
			Assert.Throws<InvalidOperationException>(() => Process(new BooleanElementHandler(), new BooleanElement { ValueName = "Feature" }, null));
			Assert.Throws<InvalidOperationException>(() => Process(new EnumerationElementHandler(), new EnumerationElement { Item = new[] { new EnumerationElementItem { DisplayName = "On" } } }, "Off"));
		}

		private static string Describe(IGroupPolicyAction action)
		{
			return action is SetRegistryValueAction set
				? $"Set {set.ValueName} {set.Kind} {set.Value}"
				: "Delete " + ((DeleteRegistryAction)action).ValueName;
		}
	}
}
