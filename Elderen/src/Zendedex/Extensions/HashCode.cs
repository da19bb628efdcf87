/*
 * Combines the hash codes of two or four values, with null counting as 0. Each step multiplies the
 * running hash by 397 and XORs in the next value's hash, and `unchecked` lets the multiply wrap on
 * overflow instead of throwing.
 */
namespace Zendedex.Extensions
{
    /// <summary>
    /// Combines the hash codes of several values (nulls count as 0).
    /// </summary>
    public static class HashCode
    {
        public static int Combine<T1, T2>(T1 value1, T2 value2)
        {
            unchecked
            {
                return ((value1?.GetHashCode() ?? 0) * 397) ^ (value2?.GetHashCode() ?? 0);
            }
        }

        public static int Combine<T1, T2, T3, T4>(T1 value1, T2 value2, T3 value3, T4 value4)
        {
            unchecked
            {
                // Four values fold from left to right: ((h1*397 ^ h2)*397 ^ h3)*397 ^ h4.
                return (Combine(Combine(value1, value2), value3) * 397) ^ (value4?.GetHashCode() ?? 0);
            }
        }
    }
}
