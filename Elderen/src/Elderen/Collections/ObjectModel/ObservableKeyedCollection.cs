/*
 * Keeps items in insertion order and indexed by key, and raises change events after each edit.
 * KeyedCollection routes Add, Insert, indexer set, Remove and Clear through the four overrides
 * below; each lets the base apply the change first and then calls OnChanged, so handlers see the
 * updated collection and an edit the base rejects raises nothing. Derived classes supply only the
 * key of an item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Elderen.Collections.ObjectModel
{
    /// <summary>
    /// A keyed collection that reports its changes like ObservableCollection.
    /// </summary>
    [Serializable]
    public abstract class ObservableKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Handlers are left out of serialization, so a deserialized collection starts with none
        /// attached.
        /// </summary>
        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected ObservableKeyedCollection()
        {
        }

        protected ObservableKeyedCollection(IEnumerable<TItem> collection)
        {
            AddRange(collection);
        }

        public void AddRange(IEnumerable<TItem> items)
        {
            // A null sequence adds nothing; each item goes through Add and raises its own events,
            // and a duplicate key throws after the earlier items are already in.
            if (items == null)
                return;
            foreach (TItem item in items)
            {
                Add(item);
            }
        }

        protected override void InsertItem(int index, TItem item)
        {
            base.InsertItem(index, item);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index), true);
        }

        protected override void SetItem(int index, TItem item)
        {
            // The old item is read before the base replaces it; the count is unchanged, so only
            // Item[] and a Replace event are raised.
            TItem oldItem = this[index];
            base.SetItem(index, item);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index), false);
        }

        protected override void RemoveItem(int index)
        {
            TItem oldItem = this[index];
            base.RemoveItem(index);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, index), true);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Reset carries no item list, since the removed items are already gone.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), true);
        }

        private void OnChanged(NotifyCollectionChangedEventArgs e, bool countChanged)
        {
            if (countChanged)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            CollectionChanged?.Invoke(this, e);
        }
    }
}
