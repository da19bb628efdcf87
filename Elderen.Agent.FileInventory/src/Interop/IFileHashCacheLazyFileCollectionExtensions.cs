/*
 * Exposes the lazy native file collection as a C# sequence of typed files.
 */
using System.Collections.Generic;

namespace Elderen.Agent.FileInventory.Interop
{
    public static class IFileHashCacheLazyFileCollectionExtensions
    {
        public static IFileHashCacheFile Next(this IFileHashCacheLazyFileCollection lfc)
        {
            return (IFileHashCacheFile)lfc.Next1();
        }

        public static IEnumerable<IFileHashCacheFile> AsIEnum(this IFileHashCacheLazyFileCollection lfc)
        {
            // Reset runs on the first MoveNext rather than at the call, so each enumeration
            // restarts from the beginning. Iteration stops at the first null.
            lfc.Reset();
            IFileHashCacheFile file;
            while ((file = lfc.Next()) != null)
            {
                yield return file;
            }
        }
    }
}
