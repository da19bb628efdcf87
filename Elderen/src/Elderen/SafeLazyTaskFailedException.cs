/*
 * Exception type with the usual message and inner-exception constructors; the protected
 * SerializationInfo constructor lets the [Serializable] type be rebuilt when it is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Elderen
{
    [Serializable]
    public class SafeLazyTaskFailedException : Exception
    {
        public SafeLazyTaskFailedException() { }
        public SafeLazyTaskFailedException(string message) : base(message) { }
        public SafeLazyTaskFailedException(string message, Exception inner) : base(message, inner) { }

        protected SafeLazyTaskFailedException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
