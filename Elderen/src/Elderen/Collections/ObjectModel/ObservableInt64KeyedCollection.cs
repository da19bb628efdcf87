/*
 * A keyed observable collection keyed by each item's Int64 Key, where a null item makes the key
 * lookup throw InvalidOperationException. AddRange adds items one by one through Add. Unlike the
 * Guid version, it requires a non-null sequence, because enumerating null throws.
 */
using System;
using System.Collections.Generic;

namespace Elderen.Collections.ObjectModel
{
    [Serializable]
    public class ObservableInt64KeyedCollection<TItem> : ObservableKeyedCollection<Int64, TItem>
        where TItem : class, IKeyedByInt64
    {
        protected override Int64 GetKeyForItem(TItem item)
        {
            if (item == null)
                throw new InvalidOperationException("Unable to add null item to ObservableStringKeyedCollection");
            return item.Key;
        }
        public void AddRange(IEnumerable<TItem> objs)
        {
            foreach (TItem titem in objs)
            {
                Add(titem);
            }
        }
        public ObservableInt64KeyedCollection() { }
    }
}
