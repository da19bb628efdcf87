/*
 * Wraps a single unsigned 64-bit value with value-based equality: Equals, GetHashCode and both
 * operators look only at that value, so two separate instances each holding 5 compare equal.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Elderen;

namespace Elderen.Data.Contracts.GroupPolicy
{
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions")]
    [DataContractAttribute(Namespace = "http://schemas.elderen.example/dc/GroupPolicy/")]
    public class ValueLongDecimal : BaseGroupPolicyContract
    {
        private ulong valueField;

        public override bool Equals(object obj)
        {
            // An argument of any other type becomes null through the as cast and so compares
            // unequal.
            return Equals(obj as ValueLongDecimal);
        }

        protected bool Equals(ValueLongDecimal other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return valueField == other.valueField;
        }

        public override int GetHashCode()
        {
            // Hashing the same field that Equals compares keeps equal instances in the same
            // bucket; because Value is settable, changing it alters the hash of an instance
            // already stored as a key.
            return valueField.GetHashCode();
        }

        public static bool operator ==(ValueLongDecimal lhs, ValueLongDecimal rhs)
        {
            if (ReferenceEquals(lhs, null) && ReferenceEquals(rhs, null))
            {
                return true;
            }

            // When exactly one side is null this yields false: a null lhs is caught here, and a
            // null rhs is caught by Equals.
            return !ReferenceEquals(lhs, null) && lhs.Equals(rhs);
        }

        public static bool operator !=(ValueLongDecimal lhs, ValueLongDecimal rhs)
        {
            return !(lhs == rhs);
        }

        [XmlAttributeAttribute(AttributeName = "value")]
        [DataMemberAttribute]
        public ulong Value
        {
            get
            {
                return valueField;
            }
            set
            {
                valueField = value;
                RaisePropertyChanged("Value");
            }
        }
    }
}
