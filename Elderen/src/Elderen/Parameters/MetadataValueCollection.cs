/*
 * Stores MetadataValue items keyed by XName. Its indexer adds missing entries when read, and when
 * written it removes the old entry and then adds the new one. TryGetValue looks up a value with a
 * cast and never adds an entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Elderen.Collections.ObjectModel;

namespace Elderen.Parameters
{
    [Serializable]
    public class MetadataValueCollection : ObservableXNameKeyedCollection<MetadataValue>
    {
        public MetadataValueCollection() { }
        public MetadataValueCollection(IEnumerable<MetadataValue> valueCollection)
            : base()
        {
            base.AddRange(valueCollection);
        }

        public new MetadataValue this[XName key]
        {
            get
            {
                // Reading a missing key adds a new entry with a null value and returns it, so even
                // a read can grow the collection.
                if (Contains(key))
                {
                    return base[key];
                }
                MetadataValue value = new MetadataValue(key, null);
                Add(value);
                return value;
            }
            set
            {
                // The old entry is removed first, so assigning null only deletes the key.
                Remove(key);
                if (value == null)
                    return;
                Add(value);
            }
        }

        public void AddRange(MetadataValue[] values)
        {
            foreach (MetadataValue value in values)
            {
                Add(value);
            }
        }

        public void Add(XName name, object value)
        {
            Add(new MetadataValue(name, value));
        }

        public Ref<T> TryGetValue<T>(XName name)
        {
            // Returns null when the key is absent. The cast throws if the stored value is not a T.
            if (!Contains(name))
                return null;
            else
                return new Ref<T>((T)this[name].Value);
        }

        protected override void SetItem(int index, MetadataValue item)
        {
            // Items without a name are dropped without any error.
            if (item.Name == null)
            {
                return;
            }
            base.SetItem(index, item);
        }
    }
}
