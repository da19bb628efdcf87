/*
 * A keyed observable collection keyed by each item's Int16 Key, where a null item makes the key
 * lookup throw InvalidOperationException. AddRange adds items one by one through Add. Unlike the
 * Guid version, it needs a non-null sequence, because enumerating null throws.
 */
using System;
using System.Collections.Generic;

namespace Elderen.Collections.ObjectModel
{
    [Serializable]
    public class ObservableInt16KeyedCollection<TItem> : ObservableKeyedCollection<Int16, TItem>
              where TItem : class, IKeyedByInt16
    {
        protected override Int16 GetKeyForItem(TItem item)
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
        public ObservableInt16KeyedCollection() { }
    }
}
