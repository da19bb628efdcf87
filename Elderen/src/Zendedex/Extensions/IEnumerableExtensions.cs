/*
 * Yields only the present values of a nullable-struct sequence, unwrapped; a null sequence yields
 * nothing instead of throwing, and evaluation is deferred.
 */
using System.Collections.Generic;

namespace Zendedex.Extensions
{
    public static class IEnumerableExtensions
    {
        public static IEnumerable<T> IsNotNull<T>(this IEnumerable<T?> values) where T : struct
        {
            if (values != null)
            {
                foreach (var value in values)
                {
                    if (value.HasValue)
                    {
                        yield return value.Value;
                    }
                }
            }
        }
    }
}
