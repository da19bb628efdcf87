/*
 * Casts the untyped result of GetHashes1 to IFileHashCacheHashMap; an object of another type
 * throws InvalidCastException.
 */
namespace Elderen.Agent.FileInventory.Interop
{
    public static class IFileHashCacheFileExtensions
    {
        public static IFileHashCacheHashMap GetHashes(this IFileHashCacheFile _file)
        {
            return (IFileHashCacheHashMap)_file.GetHashes1();
        }
    }
}
