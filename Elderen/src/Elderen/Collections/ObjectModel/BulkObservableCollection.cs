/*
 * Extends ObservableCollection with AddRange and InsertRange, which raise one collection-changed
 * event per batch. While items are added, a CallContextGuard for this collection type exists, and
 * OnCollectionChanged drops per-item events during that time. After the guard is disposed, Count
 * and Item[] change notices and a single Add event carrying all new items are raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Elderen.Collections.ObjectModel 
{
    using Elderen.Context;
    using System.Collections.Specialized;

    [Serializable]
    public class BulkObservableCollection<TItem> : ObservableCollection<TItem> 
    {
        public void AddRange(IEnumerable<TItem> items)
        {
            if (items == null)
                return ;

            // The count is taken before adding: with 3 items and 2 new ones, the event reports
            // index 3 and the items land at 3 and 4.
            int inewItemsIndex = Count;
            // The input is enumerated once, and the array becomes the event payload.
            TItem[] newItems = items.ToArray();
            if (newItems.Length == 0)
                return ;

            using (CallContextGuard.Establish<BulkObservableCollection<TItem>>())
            {
                foreach (TItem item in newItems)
                    Add(item);
            }
            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, inewItemsIndex));
        }
        public void InsertRange(int index, IEnumerable<TItem> items)
        {
            if (items == null)
                return;
            TItem[] newItems = items.ToArray();
            if (newItems.Length == 0)
                return;
            using (CallContextGuard.Establish<BulkObservableCollection<TItem>>())
            {
                // The index advances so the input order is kept: inserting [a,b] at 1 into [x,y]
                // gives [x,a,b,y].
                int iInsertIndex = index;
                foreach (TItem item in newItems)
                    Insert(iInsertIndex++, item);
            }
            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, index));
        }
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (CallContextGuard.DoesExist<BulkObservableCollection<TItem>>())
                return;
            base.OnCollectionChanged(e);
        }
        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
