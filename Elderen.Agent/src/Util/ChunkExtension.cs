using System.Collections.Generic;
using System.Linq;

namespace Elderen.Agent.Util
{
    /// <summary>
    /// Extension method for IEnumerables to split into smaller fractions
    /// </summary>
    public static class ChunkExtension
    {
        /// <summary>
        /// Each pass re-enumerates source through Skip, so the work grows with the chunk count and
        /// a non-repeatable source yields wrong chunks. A chunksize of zero or less never advances
        /// and loops forever on a non-empty source.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> source, int chunksize)
        {
            while (source.Any())
            {
                yield return source.Take(chunksize);
                source = source.Skip(chunksize);
            }
        }
    }
}
