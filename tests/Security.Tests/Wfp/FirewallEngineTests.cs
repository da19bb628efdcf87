/*
 * Opens a firewall engine session and adds a provider, a sublayer and a block filter in one
 * committed transaction. It then checks that an uncommitted transaction leaves nothing behind. The
 * filter is read back twice: EnumFilters by provider and layer yields its key, id, names and keys
 * but no conditions, and the raw Fwpm enumeration functions expose the condition. Removal is
 * checked last, both its result and that the filter no longer shows up.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Elderen.Wfp;
using Elderen.Wfp.Win32;
using Xunit;

namespace Security.Tests.Wfp
{
	/// <summary>The firewall engine keeps the filters of a committed transaction until they are removed.</summary>
	public class FirewallEngineTests
	{
		[Fact]
		public void AFilterAddedInATransactionIsEnumeratedByProviderAndLayerUntilRemoved()
		{
			var engine = FirewallEngine.Open("Test session", SessionFlags.None);
			Guid provider = Guid.NewGuid(), sublayer = Guid.NewGuid();
			var filter = new BlockFilter
			{
				FilterKey = Guid.NewGuid(),
				Name = "Block TCP",
				Description = "Test",
				ProviderKey = provider,
				LayerKey = Layers.AleAuthConnectV4,
				SublayerKey = sublayer,
				Conditions = { new FilterCondition { FieldKey = Fields.IpProtocolId, MatchType = MatchType.Equal, ConditionValue = (byte)6 } },
			};
			ulong id;
			using (var transaction = engine.BeginTransaction())
			{
				Assert.True(engine.AddProvider(provider, "Test Company", "Test provider", "TestService"));
				Assert.True(engine.AddSublayer(provider, sublayer, "Test sublayer"));
				// Returns the id the engine assigns, which is compared with the read-back filter
				// below.
				id = engine.AddFilter(filter);
				transaction.Commit();
			}
			// Dispose without Commit aborts: neither the filter nor a second add of the provider stays.
			using (engine.BeginTransaction())
			{
				// Returns false because the provider committed above already exists.
				Assert.False(engine.AddProvider(provider, "Test Company", "Test provider", "TestService"));
				// Added inside a transaction that is disposed without Commit, so it must not
				// appear in the enumeration.
				engine.AddFilter(new PermitFilter { ProviderKey = provider, LayerKey = Layers.AleAuthConnectV4, SublayerKey = sublayer });
			}

			// Single shows that the permit filter was discarded along with its transaction.
			var read = Assert.IsType<BlockFilter>(Assert.Single(engine.EnumFilters(provider, Layers.AleAuthConnectV4)));
			Assert.Equal((filter.FilterKey, id, "Block TCP", "Test"), (read.FilterKey, read.FilterId.Value, read.Name, read.Description));
			Assert.Equal((provider, Layers.AleAuthConnectV4, sublayer), (read.ProviderKey.Value, read.LayerKey, read.SublayerKey));
			// The filter was added at the IPv4 connect layer only.
			Assert.Empty(engine.EnumFilters(provider, Layers.AleAuthConnectV6));

			// Filter reads no conditions back; they are read as FilterQuery reads the filter.
			var template = new Win32Native.FWPM_FILTER_ENUM_TEMPLATE0 { layerKey = Layers.AleAuthConnectV4 };
			// 0 means success, and the template limits the enumeration to the IPv4 connect layer.
			Assert.Equal(0u, Win32Native.FwpmFilterCreateEnumHandle0(engine.Handle, ref template, out var enumHandle));
			// Asks for up to 100 entries. entries points to an array of count pointers, each one
			// to an FWPM_FILTER0.
			Assert.Equal(0u, Win32Native.FwpmFilterEnum0(engine.Handle, enumHandle, 100, out var entries, out var count));
			var native = Enumerable.Range(0, (int)count)
				.Select(i => Marshal.PtrToStructure<Win32Native.FWPM_FILTER0>(Marshal.ReadIntPtr(entries, i * IntPtr.Size)))
				.Single(f => f.filterKey == filter.FilterKey);
			var condition = Marshal.PtrToStructure<Win32Native.FWPM_FILTER_CONDITION0>(native.filterCondition);
			Assert.Equal((1u, Fields.IpProtocolId, Win32Native.FWP_DATA_TYPE.FWP_UINT8, (byte)6),
				(native.numFilterConditions, condition.fieldKey, condition.conditionValue.type, condition.conditionValue.value.uint8));
			// Frees the engine-allocated array and sets the pointer to zero.
			Win32Native.FwpmFreeMemory0(ref entries);
			Assert.Equal(IntPtr.Zero, entries);
			Assert.Equal(0u, Win32Native.FwpmFilterDestroyEnumHandle0(engine.Handle, enumHandle));

			Assert.True(engine.RemoveFilter(filter.FilterKey));
			Assert.Empty(engine.EnumFilters(provider, Layers.AleAuthConnectV4));
			// A second removal finds nothing and returns false.
			Assert.False(engine.RemoveFilter(filter.FilterKey));
		}
	}
}
