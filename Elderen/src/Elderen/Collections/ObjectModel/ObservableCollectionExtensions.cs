/*
 * Adds each item of a sequence to a collection one at a time through Add, and does nothing when
 * the sequence is null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Elderen.Collections.ObjectModel
{
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> _this, IEnumerable<T> collection)
        {
            if (collection == null)
                return;

            foreach (var i in collection)
                _this.Add(i);
        }

        /// <summary>
        /// The compiler picks this overload over the ICollection one for ObservableCollection
        /// receivers. Each Add raises its own change notification, so n items produce n
        /// notifications.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> _this, IEnumerable<T> collection)
        {
            if (collection == null)
                return;

            foreach (var i in collection)
                _this.Add(i);
        }
    }
}
