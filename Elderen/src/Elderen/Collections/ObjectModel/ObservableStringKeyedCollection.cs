/*
 * Keys items by their own string Key, read when an item is added; a null item is rejected with
 * ArgumentNullException before anything is stored.
 */
using System;
using System.Collections.Generic;


namespace Elderen.Collections.ObjectModel
{
    [Serializable]
    public class ObservableStringKeyedCollection<TItem> : ObservableKeyedCollection<string, TItem> where TItem : IKeyedByString
    {
        public ObservableStringKeyedCollection() { }

        public ObservableStringKeyedCollection(IEnumerable<TItem> collection) : base(collection)
        {
        }

        protected override string GetKeyForItem(TItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            return item.Key;
        }
    }
}
