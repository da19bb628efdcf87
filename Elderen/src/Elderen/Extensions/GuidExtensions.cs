/*
 * Provides a list extension that drops repeated Guids.
 */
namespace Elderen.Extensions
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    public static class GuidExtensions
    {
        public static List<Guid> RemoveDuplicates(this IList<Guid> list)
        {
            var returnList = new List<Guid>();
            // Keeps the first occurrence of each Guid in input order. Because Contains scans the
            // result list each time, the cost grows quadratically with list length.
            foreach (var item in list)
            {
                if (!returnList.Contains(item))
                {
                    returnList.Add(item);
                }
            }

            return returnList;
        }
    }
}
