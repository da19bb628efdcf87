/*
 * Adds a linear lookup by Guid key over any sequence of IKeyedByGuid items.
 */
namespace Elderen.Extensions
{
    using System;
    using System.Collections.Generic;
    using Elderen.Collections.ObjectModel;
    
    public static class KeyedByGuidListExtensions
    {
        public static T Get<T>(this IEnumerable<T> items, Guid guid) where T : IKeyedByGuid
        {
            // Returns the first match. With no match it returns default(T), which is null for
            // reference types.
            foreach (T item in items)
            {
                IKeyedByGuid i = item;
                if (i.Key == guid)
                {
                    return (T)i;
                }
            }
            return default(T);
        }
    }
}
