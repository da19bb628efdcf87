using System;

namespace Zendedex.Annotations
{
    /// <summary>
    /// Documents an exception a member throws, and when.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor, AllowMultiple = true)]
    public class ThrowsAttribute : AnnotationAttribute
    {
        public Type ExceptionType { get; }

        public ThrowsAttribute(Type exceptionType, string message) : base(message)
        {
            ExceptionType = exceptionType;
        }
    }
}
