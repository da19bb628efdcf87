/*
 * Typed wrappers over the scan engine's untyped calls. Each one forwards its arguments and casts
 * the returned object to the matching hash cache interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elderen.Agent.FileInventory.Interop
{
    public static class IFileScanEngineExtensions
    {
        public static IFileHashCacheHashMap GetFileHashes(this IFileScanEngine fse, string path, uint impersonateProcessId, IEnumerable<Guid> algorithmIds)
        {
            // Algorithm ids are passed as braced "B" strings, in the order the sequence yields
            // them.
            return (IFileHashCacheHashMap)fse.GetFileHashes1(path, impersonateProcessId, algorithmIds.Select(a => a.ToString("B")).ToArray());
        }

        public static IFileHashCacheFile GetCachedFile(this IFileScanEngine fse, string path, bool allowCreate)
        {
            return (IFileHashCacheFile)fse.GetCachedFile1(path, allowCreate);
        }

        public static IFileHashCacheLazyFileCollection GetAllCachedFiles(this IFileScanEngine fse)
        {
            return (IFileHashCacheLazyFileCollection)fse.GetAllCachedFiles1();
        }
    }
}
