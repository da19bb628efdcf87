using System;
using System.Collections;
using System.Collections.Generic;

namespace Elderen.Extensions {
  /// <summary>
  /// Collection extension methods
  /// </summary>
  public static class CollectionExtensions {
    /// <summary>
    /// Add all of the input item to this collection
    /// </summary>
    /// <typeparam name="T">Type of the items in the collection</typeparam>
    /// <param name="collection">The collection we are adding to</param>
    /// <param name="items">The items to add to this collection</param>
    public static void AddRange<T>(this ICollection<T> collection, params T[] items) {
      if (collection == null) throw new ArgumentNullException("collection");
      if (items == null) return;
      foreach (T item in items) {
        collection.Add(item);
      }
    }

    /// <summary>
    /// Same as AddRange but takes any sequence, which is enumerated once.
    /// </summary>
    public static void AddRange2<T>(this ICollection<T> collection, IEnumerable<T> items) {
      if (collection == null) throw new ArgumentNullException("collection");
      if (items == null) return;
      foreach (T item in items) {
        collection.Add(item);
      }
    }
  }
}
