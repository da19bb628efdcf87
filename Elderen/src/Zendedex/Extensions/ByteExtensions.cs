/*
 * Base64-encodes a byte array, returning an empty string rather than throwing when the array is
 * null.
 */
using System;

namespace Zendedex.Extensions
{
    public static class ByteExtensions
    {
        public static string ToBase64(this byte[] value)
        {
            if (value == null) return string.Empty;
            return Convert.ToBase64String(value);
        }
    }
}
