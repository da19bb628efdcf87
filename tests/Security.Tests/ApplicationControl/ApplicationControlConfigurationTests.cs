/*
 * Checks ApplicationControlConfiguration as built from a client-item cache registered in a freshly
 * initialized agent resolver. Policy ids are listed as DWORD values under a policies registry key,
 * and the policies themselves sit in the cache. The first test expects the settings of the config
 * policy with the lower Priority number and no application-control policies; the second expects no
 * policies when the key is absent. Registry values and the cache are removed afterwards.
 */
using System;
using System.Collections.Generic;
using Elderen.Agent;
using Elderen.Agent.ApplicationControl;
using Elderen.Agent.Security.Cryptography.Algorithms;
using Elderen.Data.Contracts.Agent.ApplicationControl.Policies;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Security.Tests.ClientItems;
using Xunit;

namespace Security.Tests.ApplicationControl
{
	/// <summary>The ACS configuration provider built from the config policies in the client-item cache.</summary>
	public class ApplicationControlConfigurationTests
	{
		private const string PoliciesKey = @"SOFTWARE\Policies\Elderen\AMS\Policies";

		[Fact]
		public void ConfigurationServesTheConfigPolicyWithTheLowestPriority()
		{
			var cache = new TestClientItemCache("i1-test-" + Guid.NewGuid().ToString("N"));
			var builder = AgentEnvironment.Initialize();
			// Registered last, so resolving IClientItemsManager yields this test's cache manager.
			builder.Services.AddSingleton<IClientItemsManager>(cache.Manager);
			AgentResolver.Initialize(builder.Build().Services, builder.Services);
			// Reloads the verifier from the resolver just built, before any policy is read.
			AgentResolver.Current.Resolve<IClientItemSignatureVerifier>().Reload();
			var ids = new List<Guid>();
			try
			{
				using (var policies = Registry.LocalMachine.CreateSubKey(PoliciesKey))
				{
					foreach (var contract in new[]
					{
						new ApplicationControlConfigPolicyContract { Priority = 5, QuarantinePath = "/q/low", MaxProcessingTime = 1 },
						new ApplicationControlConfigPolicyContract { Priority = 2, QuarantinePath = "/q/high", MaxProcessingTime = 30, PathExclusions = new List<string> { "/a", "/b" } },
					})
					{
						contract.ItemId = Guid.NewGuid();
						var item = new ClientItem(contract.ItemId, Guid.NewGuid(), ClientItemSubTypes.Policy.ApplicationControlConfigPolicyId, Guid.NewGuid(), contract.DataContractSerialize(), "h");
						Assert.True(cache.Manager.ClientDb.SetClientItems(new[] { item }, true));
						// Each policy id is listed under the key as a DWORD set to 1, and kept for
						// the cleanup.
						policies.SetValue(contract.ItemId.ToString(), 1, RegistryValueKind.DWord);
						ids.Add(contract.ItemId);
					}
					// A value whose name is not a GUID; the assertions below must still hold with
					// it present.
					policies.SetValue("NotAGuid", 1, RegistryValueKind.DWord);
				}

				var configuration = new ApplicationControlConfiguration();

				// Priority 2 wins over Priority 5, so its path, its 30 and its exclusions are
				// served: the lower number wins.
				Assert.Equal("/q/high", configuration.DefaultQuarantinePath);
				Assert.Equal(30u, configuration.MaxProcessing);
				// The two exclusions are expected back joined by a newline.
				Assert.Equal("/a\n/b", configuration.PathExclusionString);
				// Only config policies were listed, so no application-control policies are served.
				Assert.Empty((ApplicationControlPolicies)configuration.Policies);
			}
			finally
			{
				using (var policies = Registry.LocalMachine.CreateSubKey(PoliciesKey))
				{
					// Passing false means values that are already gone do not throw.
					ids.ForEach(id => policies.DeleteValue(id.ToString(), false));
					policies.DeleteValue("NotAGuid", false);
				}
				cache.Dispose();
			}
		}

		[Fact]
		public void WithoutThePoliciesKeyTheConfigurationServesNoPolicies()
		{
			var cache = new TestClientItemCache("i1-test-" + Guid.NewGuid().ToString("N"));
			var builder = AgentEnvironment.Initialize();
			builder.Services.AddSingleton<IClientItemsManager>(cache.Manager);
			AgentResolver.Initialize(builder.Build().Services, builder.Services);
			try
			{
				// The cache's database exists, so the configuration reads the registry.
				Assert.True(cache.Manager.ClientDb.SetClientItems(new ClientItem[0], true));
				// Passing false means no error when the key is already absent.
				Registry.LocalMachine.DeleteSubKeyTree(PoliciesKey, false);

				var configuration = new ApplicationControlConfiguration();

				Assert.Empty((ApplicationControlPolicies)configuration.Policies);
			}
			finally
			{
				cache.Dispose();
			}
		}
	}
}
