/*
 * Block-action filter: the constructor fixes the action to ActionFlags.Block, and ToStruct only
 * delegates to the base conversion without adding any fields.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Elderen.Wfp.Win32;

namespace Elderen.Wfp
{
    public sealed class BlockFilter : NonCalloutFilter
    {
        public BlockFilter(): base(ActionFlags.Block)
        {
        }
        
        internal override void ToStruct(ref Win32Native.FWPM_FILTER0 filter, IList<GCHandle> pinnedObjects)
        {
            base.ToStruct(ref filter, pinnedObjects);
        }
    }
}
