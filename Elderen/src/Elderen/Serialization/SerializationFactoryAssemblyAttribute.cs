/*
 * Marker attribute that can only be applied to assemblies and carries no data.
 */
using System;

namespace Elderen.Serialization
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class SerializationFactoryAssemblyAttribute : Attribute
    {
        public SerializationFactoryAssemblyAttribute()
        {
        }
    }
}
