/*
 * Typed helpers over the hash cache. Open runs an action between Open and Close and closes even
 * when the action throws. GetFileById casts the dispatch result to IFileHashCacheFile.
 */
using System;

namespace Elderen.Agent.FileInventory.Interop
{
    public static class IFileHashCacheExtensions
    {
        public static void Open(this IFileHashCache fhc, Action action)
        {
            fhc.Open();
            try
            {
                action();
            }
            finally
            {
                fhc.Close();
            }
        }

        public static IFileHashCacheFile GetFileById(this IFileHashCache fhc, long fileId)
        {
            return (IFileHashCacheFile)fhc.GetFileById1(fileId);
        }
    }
}
