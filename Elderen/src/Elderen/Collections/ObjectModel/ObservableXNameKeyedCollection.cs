/*
 * Keys items by their own XName Key, which pairs a local name with a namespace; a null item is
 * rejected with ArgumentNullException before it is stored.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Elderen.Collections.ObjectModel
{
    [Serializable]
    public class ObservableXNameKeyedCollection<TItem> : ObservableKeyedCollection<XName, TItem> where TItem : IKeyedByXName
    {
        public ObservableXNameKeyedCollection() { }

        public ObservableXNameKeyedCollection(IEnumerable<TItem> collection) : base(collection)
        {
        }

        protected override XName GetKeyForItem(TItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            return item.Key;
        }
    }
}
