/*
 * A keyed observable collection whose key for each item is that item's Guid Key property. Asking
 * for the key of a null item throws ArgumentNullException. AddRange ignores a null sequence and
 * passes each item through the base Add.
 */
using System;
using System.Collections.Generic;

namespace Elderen.Collections.ObjectModel
{
    [Serializable]
    public class ObservableGuidKeyedCollection<TItem> : ObservableKeyedCollection<Guid, TItem> where TItem : IKeyedByGuid
    {
        public ObservableGuidKeyedCollection() { }

        public ObservableGuidKeyedCollection(IEnumerable<TItem> collection) : base(collection)
        {

        }
        protected override Guid GetKeyForItem(TItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            return item.Key;
        }
        public void AddRange(IEnumerable<TItem> objs)
        {
            if (objs != null)
            {
                foreach (TItem titem in objs)
                {
                    Add(titem);
                }
            }
        }
    }
}
