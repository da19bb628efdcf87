/*
 * Marker attribute with no data, allowed once per class, property or field and not inherited by
 * subclasses.
 */
using System;

namespace Elderen.Serialization
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class DataContractAdapterIgnoreAttribute : Attribute
    {
        public DataContractAdapterIgnoreAttribute()
        {
        }
    }
}
