/*
 * Reflection helpers that narrow a type's interfaces to those not inherited through another
 * interface. They also read custom attributes as lists or single values, test nullability and
 * choose a display name for an object.
 */
namespace Elderen.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;

    public static class TypeExtensions
    {
        /// <summary>
        /// Removes every interface that some implemented interface itself extends. A type
        /// implementing IList&lt;int&gt; yields IList&lt;int&gt; without ICollection&lt;int&gt; or
        /// IEnumerable&lt;int&gt;.
        /// </summary>
        public static IEnumerable<Type> GetImmediateInterfaces(this Type type)
        {
            var interfaces = type.GetInterfaces();
            return interfaces.Except(interfaces.SelectMany(aa => aa.GetInterfaces()));
        }

        public static List<T> GetCustomAttributes<T>(this ICustomAttributeProvider type, bool Inherit) where T : Attribute
        {
            var attributes = (T[])type.GetCustomAttributes(typeof(T), Inherit);
            List<T> returnValues = new List<T>();
            returnValues.AddRange(attributes);
            return returnValues;
        }

        /// <summary>
        /// Returns the first attribute or null by way of the list-returning overload, the same
        /// result as GetFirstCustomAttribute.
        /// </summary>
        public static T GetCustomAttribute<T>(this ICustomAttributeProvider type, bool inherit) where T : Attribute
        {
            var attributes = type.GetCustomAttributes<T>(inherit);
                
            if(attributes.Count == 0) return null;
            return attributes[0];
        }

        public static T GetFirstCustomAttribute<T>(this ICustomAttributeProvider type, bool Inherit) where T : Attribute
        {
            var attributes = (T[])type.GetCustomAttributes(typeof(T), Inherit);

            return (attributes.Length == 0) ? default(T) : attributes[0];
        }

        /// <summary>
        /// Runs the same reflection query as the readers above, reporting only whether any match
        /// exists.
        /// </summary>
        public static bool DoesCustomAttributeExist<T>(this ICustomAttributeProvider type, bool Inherit) where T : Attribute
        {
            var attributes = (T[])type.GetCustomAttributes(typeof(T), Inherit);
            return (attributes.Length != 0);
        }

        /// <summary>
        /// Does the type allow nulls?
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        /// <remarks>Thanks https://stackoverflow.com/questions/374651/how-to-check-if-an-object-is-nullable</remarks>
        public static bool IsNullable(this Type type)
        {
            if (type == null) throw new ArgumentNullException("type");

            // For example, string gives true, int? gives true and int gives false.
            if (!type.IsValueType) return true; // ref-type
            if (Nullable.GetUnderlyingType(type) != null) return true; // nullable value-type
            return false; // value-type
        }

        /// <summary>
        /// Uses a DisplayNameAttribute on the runtime type or, since inherit is true, on one of its
        /// base classes. Otherwise it returns the full type name, such as "System.String".
        /// </summary>
        public static string GetDisplayName(this object obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");

            string returnValue;
            Type objectType = obj.GetType();

            var customAttribute = objectType.GetFirstCustomAttribute<DisplayNameAttribute>(true);
            if (customAttribute != null)
            {
                returnValue = customAttribute.DisplayName;
            }
            else
            {
                returnValue = objectType.FullName;
            }

            return returnValue;
        }

    }
}
