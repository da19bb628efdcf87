/*
 * Copies a native hash map into an immutable dictionary keyed by algorithm Guid, with one entry
 * per returned id.
 */
using System;
using System.Collections.Immutable;

namespace Elderen.Agent.FileInventory.Interop
{
    public static class IFileHashCacheHashMapExtensions
    {
        public static IImmutableDictionary<Guid, string> ToDictionary(this IFileHashCacheHashMap map)
        {
            IImmutableDictionary<Guid, string> dict = ImmutableDictionary<Guid, string>.Empty;

            var ids = map.GetHashAlgorithmIds();

            foreach (var id in ids)
            {
                var guidId = new Guid(id);
                // SetItem overwrites an existing key, so for a repeated algorithm id the last hash
                // wins.
                dict = dict.SetItem(guidId, map.GetHash(id));
            }

            return dict;
        }
    }
}
