/*
 * Holds a filter's settings in managed fields and converts them to and from the native
 * FWPM_FILTER0 structure. ToStruct fills a structure for adding, pins the provider GUID and a
 * condition array, and hands their GCHandles to the caller, who must keep them until the native
 * call returns and then free them. FromStruct copies an enumerated structure back into the fields.
 * ToFilter picks the subclass from the raw action type before calling FromStruct.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Elderen.Wfp.Win32;

namespace Elderen.Wfp
{
    public abstract class Filter
    {
        /// <summary>
        /// Starts as an empty WfpValue; ToStruct writes FWP_EMPTY only when Weight has been set to
        /// null.
        /// </summary>
        private WfpValue _weight = new WfpValue();
        private IList<FilterCondition> _conditions = new List<FilterCondition>();
        /// <summary>
        /// Null until FromStruct reads the id from an enumerated filter; the setter is internal, so
        /// callers cannot assign it.
        /// </summary>
        private ulong? _filterId;
        /// <summary>
        /// Filled only by FromStruct from the structure's effectiveWeight; ToStruct never writes it
        /// out.
        /// </summary>
        private WfpValue _effectiveWeight;
        private Guid _filterKey;
        private string _name;
        private string _description;
        private Guid _sublayerKey;
        private FilterFlags _flags;
        private Guid? _providerKey;
        private Guid _layerKey;
        private ActionFlags _actionType;
        protected internal Filter(ActionFlags actionType) { _actionType = actionType; }

        public ActionFlags ActionType => _actionType;
        
        public Guid FilterKey
        {
            get => _filterKey;
            set => _filterKey = value;
        }

        public ulong? FilterId
        {
            get => _filterId;
            internal set => _filterId = value;
        }
        
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public string Description
        {
            get => _description;
            set => _description = value;
        }

        public FilterFlags Flags
        {
            get => _flags;
            set => _flags = value;
        }

        public Guid? ProviderKey
        {
            get => _providerKey;
            set => _providerKey = value;
        }

        public Guid LayerKey
        {
            get => _layerKey;
            set => _layerKey = value;
        }

        public Guid SublayerKey
        {
            get => _sublayerKey;
            set => _sublayerKey = value;
        }

        public WfpValue Weight
        {
            get => _weight;
            set => _weight = value;
        }

        public IList<FilterCondition> Conditions
        {
            get => _conditions;
        }

        internal virtual void ToStruct(ref Win32Native.FWPM_FILTER0 filter, IList<GCHandle> pinnedObjects)
        {
            filter.filterKey = _filterKey;
            filter.displayData.name = Name;
            filter.displayData.description = Description;
            filter.flags = (uint) _flags;
            // The GUID is boxed and pinned so its address stays fixed, and the handle goes into
            // pinnedObjects because the pointer must stay valid until the caller's native call has
            // returned.
            if (_providerKey.HasValue)
            {
                GCHandle pinnedProvider = GCHandle.Alloc(_providerKey.Value, GCHandleType.Pinned);
                pinnedObjects.Add(pinnedProvider);
                filter.providerKey = pinnedProvider.AddrOfPinnedObject();
            }

            filter.layerKey = _layerKey;
            filter.subLayerKey = _sublayerKey;

            if (_weight != null)
            {
                filter.weight.type = _weight.Value.type;
                // Only the type tag and the pointer-sized union member are copied, so any data
                // that member points to is still owned by the WfpValue.
                filter.weight.value.intptr = _weight.Value.value.intptr;
            }
            else
            {
                filter.weight.type = Win32Native.FWP_DATA_TYPE.FWP_EMPTY;
            }

            filter.action.type = (uint) _actionType;

            // The array is allocated and pinned even with zero conditions, in which case
            // numFilterConditions is 0. Filling it after pinning works because the pinned object
            // is the same array that mFilterCond refers to.
            var mFilterCond = new Win32Native.FWPM_FILTER_CONDITION0[_conditions.Count];
            GCHandle pinnedMFilterCond = GCHandle.Alloc(mFilterCond, GCHandleType.Pinned);
            pinnedObjects.Add(pinnedMFilterCond);
            filter.filterCondition = pinnedMFilterCond.AddrOfPinnedObject();
            filter.numFilterConditions = (uint) _conditions.Count;
            
            int i = 0;
            foreach (FilterCondition fc in _conditions)
            {
                mFilterCond[i].matchType = (Win32Native.FWP_MATCH_TYPE)fc.MatchType;
                mFilterCond[i].fieldKey = fc.FieldKey;
                mFilterCond[i].conditionValue.type = fc.ConditionValue.Value.type;
                mFilterCond[i].conditionValue.value.intptr = fc.ConditionValue.Value.value.intptr;
                ++i;
            }
        }
        
        internal virtual void FromStruct(ref Win32Native.FWPM_FILTER0 filter)
        {
            _filterId = filter.filterId;
            _filterKey = filter.filterKey;
            Name = filter.displayData.name;
            Description = filter.displayData.description;
            _flags = (FilterFlags)filter.flags;
            // A null provider pointer leaves _providerKey unchanged, which is null on a filter
            // newly created by ToFilter.
            if (filter.providerKey != IntPtr.Zero)
            {
                _providerKey = (Guid) Marshal.PtrToStructure(filter.providerKey, typeof(Guid));
            }

            _layerKey = filter.layerKey;
            _sublayerKey = filter.subLayerKey;
            _weight = new WfpValue(filter.weight);
            _effectiveWeight = new WfpValue(filter.effectiveWeight);
            _actionType = (ActionFlags) filter.action.type;
        }

        internal static Filter ToFilter(ref Win32Native.FWPM_FILTER0 filter)
        {
            Filter result = null;
            // Example: action type 0x1001 yields a BlockFilter. Any value other than the two
            // listed yields an UnsuppportedFilter carrying that raw action type, so an unknown
            // action never stops the conversion.
            switch (filter.action.type)
            {
                case 0x1001: // FWP_ACTION_BLOCK
                    result = new BlockFilter();
                    break;
                case 0x1002: // FWP_ACTION_PERMIT
                    result = new PermitFilter();
                    break;
                default:
                    result = new UnsuppportedFilter((ActionFlags)filter.action.type);
                    break;
            }
            
            // FromStruct overwrites every mapped field, including the action type, so the
            // constructor's action only decides the subclass.
            result.FromStruct(ref filter);
            return result;
        }
        
        /// <summary>
        /// Concrete subclass for filters whose action is neither block nor permit; it adds nothing
        /// to Filter.
        /// </summary>
        internal class UnsuppportedFilter : Filter
        {
            public UnsuppportedFilter(ActionFlags actionType) : base(actionType)
            {
            }
        }
    }
}
