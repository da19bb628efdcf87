/*
 * Marker attributes carrying an optional message: ImmutableAttribute may be placed on classes and
 * structs, and ThreadSafeAttribute on classes, methods and properties. They only store the message
 * and enforce nothing themselves; Message is null when the parameterless constructor is used.
 */
using System;

namespace Zendedex.Annotations
{
    public class AnnotationAttribute : Attribute
    {
        public string Message { get; }

        public AnnotationAttribute(string message)
        {
            Message = message;
        }

        public AnnotationAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class ImmutableAttribute : AnnotationAttribute
    {
        public ImmutableAttribute(string message) : base(message) { }

        public ImmutableAttribute() {}
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property)]
    public class ThreadSafeAttribute : AnnotationAttribute
    {
        public ThreadSafeAttribute(string message) : base(message) { }

        public ThreadSafeAttribute() { }
    }
}
