/*
 * Attaches a description, an active flag and an optional sort order to a field; it can be applied
 * once per field and is not inherited. The shorter constructors chain to the full one, so active
 * defaults to true and order to null.
 */
using System;

namespace Elderen.Extensions
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class EnumInformationAttribute : Attribute
    {
        public String Description { get; set; }
        public Boolean Active { get; set; }
        public Int32? Order { get; set; }

        public EnumInformationAttribute(String description, Boolean active, Int32? order)
        {
            Description = description;
            Active = active;
            Order = order;
        }
        public EnumInformationAttribute(String description, Boolean active, Int32 order)
            : this(description, active, (Int32?)order) { }
        public EnumInformationAttribute(String description, Boolean active)
            : this(description, active, null) { }
        public EnumInformationAttribute(String description)
            : this(description, true, null) { }
    }
}
