using System;

namespace Elderen.Serialization
{
    /// <summary>
    /// Marks a type, member or operation whose values are only known at run time: the given type,
    /// or without one the member's (or class's) own type, brings every registered type assignable
    /// to it in as a known type (see KnownTypeBuilder).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public class DynamicKnownTypeAttribute : Attribute
    {
        public DynamicKnownTypeAttribute()
        {
        }

        public DynamicKnownTypeAttribute(Type dynamicKnownType)
        {
            DynamicKnownType = dynamicKnownType;
        }

        public Type DynamicKnownType { get; private set; }
    }
}
