/*
 * Get-or-add helpers for any IDictionary: the key is looked up first, and the factory runs only on
 * a miss, with its result stored and returned.
 */
using System;
using System.Collections.Generic;

namespace Zendedex.Collections.Generic
{
    public static class IDictionaryExtensions
    {
        public static T GetOrAdd<TKey, T>(this IDictionary<TKey, T> dic, TKey key, Func<TKey, T> addFunc)
        {
            if (!dic.TryGetValue(key, out var val))
            {
                // A null result from the factory is still stored, so a later call finds the key
                // and skips the factory.
                dic[key] = val = addFunc(key);
            }

            return val;
        }

        public static T GetOrAdd<TKey, T>(this IDictionary<TKey, T> dic, TKey key, Func<T> addFunc)
        {
            if (!dic.TryGetValue(key, out var val))
            {
                dic[key] = val = addFunc();
            }

            return val;
        }
    }
}
