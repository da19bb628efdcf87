/*
 * Converts a BlockFilter with a security-descriptor condition into FWPM_FILTER0 through ToStruct,
 * reads the native structure back with Marshal, and turns it into a managed filter again with
 * Filter.ToFilter. The memory behind the native pointers stays in place through the GCHandles that
 * ToStruct adds to pinned. Every read therefore happens inside try, and the handles are freed in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Elderen.Wfp;
using Elderen.Wfp.Win32;
using Xunit;

namespace Security.Tests.Wfp
{
	/// <summary>Filters as the application-control agent builds them, turned into the engine's FWPM_FILTER0.</summary>
	public class FilterStructTests
	{
		[Fact]
		public void BlockFilterWithDescriptorConditionBuildsTheNativeFilterAndReadsBack()
		{
			var sd = new RawSecurityDescriptor("O:SYG:SYD:(A;;CC;;;WD)");
			var filter = new BlockFilter
			{
				FilterKey = Guid.NewGuid(),
				Name = "Block app",
				Flags = FilterFlags.Persistent,
				LayerKey = Layers.AleAuthConnectV4,
				Conditions = { new FilterCondition { FieldKey = Fields.AleUserId, MatchType = MatchType.Equal, ConditionValue = sd } },
			};

			var pinned = new List<GCHandle>();
			var native = new Win32Native.FWPM_FILTER0();
			try
			{
				// Fills native in place and records its GCHandles in pinned.
				filter.ToStruct(ref native, pinned);

				// A block filter carries action type 0x1001.
				Assert.Equal(0x1001u, native.action.type);
				Assert.Equal(1u, native.numFilterConditions);
				// No weight was set, so the weight is empty.
				Assert.Equal(Win32Native.FWP_DATA_TYPE.FWP_EMPTY, native.weight.type);
				var condition = Marshal.PtrToStructure<Win32Native.FWPM_FILTER_CONDITION0>(native.filterCondition);
				Assert.Equal(Fields.AleUserId, condition.fieldKey);
				Assert.Equal(Win32Native.FWP_DATA_TYPE.FWP_SECURITY_DESCRIPTOR_TYPE, condition.conditionValue.type);

				// The value points to an FWP_BYTE_BLOB whose data is the self-relative descriptor.
				var blob = Marshal.PtrToStructure<Win32Native.FWP_BYTE_BLOB>(condition.conditionValue.value.intptr);
				var bytes = new byte[blob.size];
				Marshal.Copy(blob.data, bytes, 0, bytes.Length);
				Assert.Equal(sd.GetSddlForm(AccessControlSections.All), new RawSecurityDescriptor(bytes, 0).GetSddlForm(AccessControlSections.All));

				// Sets the id the engine would otherwise assign, so ToFilter has one to read back.
				native.filterId = 7;
				var read = Assert.IsType<BlockFilter>(Filter.ToFilter(ref native));
				Assert.Equal((filter.FilterKey, 7UL, FilterFlags.Persistent), (read.FilterKey, read.FilterId.Value, read.Flags));
				native.action.type = 0x1002;
				// The class ToFilter returns follows the action type: 0x1002 gives a PermitFilter.
				Assert.IsType<PermitFilter>(Filter.ToFilter(ref native));
			}
			finally
			{
				pinned.ForEach(h => h.Free());
			}
		}
	}
}
