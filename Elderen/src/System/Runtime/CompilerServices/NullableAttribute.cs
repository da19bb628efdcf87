/*
 * Holds nullability flags as a byte array, and the single-byte constructor wraps its one flag into
 * a one-element array.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte a)
        {
            NullableFlags = new byte[] { a };
        }


        public NullableAttribute(byte[] a)
        {
            // Keeps the caller's array reference as given, so later changes to that array show
            // through NullableFlags.
            NullableFlags = a;
        }
    }
}
