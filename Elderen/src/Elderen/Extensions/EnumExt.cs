/*
 * Builds, once per closed type T, a cached table of an enum's members and serves descriptions,
 * parsing and list or dictionary views from it. The static constructor reads each distinct value's
 * EnumInformationAttribute and XmlEnumAttribute into an EnumInformation. It stores that entry in
 * _List and _Descriptions and registers several lowercased spellings of the member in
 * _LookupValues. The public methods then only read these three collections. _List is sorted by
 * Order, so every list and dictionary view comes out in that order, while Description and Parse
 * use keyed lookups.
 */
namespace Elderen.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    /// <summary>
    /// T may be an enum or a Nullable of one. Any other T makes the static constructor throw, and
    /// the runtime surfaces that as a TypeInitializationException on the first use of any member.
    /// </summary>
    public static class EnumExt<T>
    {
        #region Class "constructor"

        internal static List<EnumInformation> _List;
        internal static Dictionary<T, EnumInformation> _Descriptions;
        /// <summary>
        /// Keys are lowercased spellings of a member: its number, name, XmlName, description and
        /// spaced description. The first member to claim a key keeps it, so a later member whose
        /// description equals an earlier member's name cannot be reached by that text.
        /// </summary>
        internal static Dictionary<string, T> _LookupValues;

        static EnumExt()
        {
            Type enumType = typeof(T);
            EnumInformationAttribute[] eis = null;
            XmlEnumAttribute[] xmlEnums = null;
            EnumInformation ei = null;
            string loweredValue;

            // Unwrapping Nullable<E> lets T be E?, and the (T)it casts below then unbox an E into
            // an E?.
            if (enumType.IsGenericType && enumType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                NullableConverter nc = new NullableConverter(enumType);
                enumType = nc.UnderlyingType;
            }

            if (!enumType.IsEnum)
            {
                throw new Exception("Cannot create Enum<T> when T is not a Enum");
            }

            _List = new List<EnumInformation>();
            _Descriptions = new Dictionary<T, EnumInformation>();
            _LookupValues = new Dictionary<string, T>();

            // Values arrive in Enum.GetValues order, and that order decides which member wins a
            // lookup key that two members share.
            foreach (var it in Enum.GetValues(enumType))
            {
                // Aliased members repeat a value in Enum.GetValues; keep only the first.
                if (_Descriptions.ContainsKey((T)it))
                {
                    continue;
                }

                ei = new EnumInformation((T)it);
                // For aliased members ToString returns one name only, so the attributes read here
                // come from that field alone.
                eis = (EnumInformationAttribute[])enumType.GetField(it.ToString()).GetCustomAttributes(typeof(EnumInformationAttribute), false);
                // The attribute's Description replaces both text forms, so an attributed member
                // gets no title-case splitting. Order keeps the numeric value when the attribute
                // leaves it null.
                if (eis.Length > 0)
                {
                    ei.DefaultDescription = eis[0].Description;
                    ei.WithSpaces = eis[0].Description;
                    ei.Active = eis[0].Active;

                    ei.Order = eis[0].Order ?? ei.Order;
                }
                // XmlName stays null without an XmlEnumAttribute, which is why its lookup key is
                // added only when the attribute is present.
                xmlEnums = (XmlEnumAttribute[])enumType.GetField(it.ToString()).GetCustomAttributes(typeof(XmlEnumAttribute), false);
                if (xmlEnums.Length > 0)
                {
                    ei.XmlName = xmlEnums[0].Name;
                }

                _List.Add(ei);
                // Add throws on duplicate keys; repeated values were skipped above, so
                // this cannot collide.
                _Descriptions.Add((T)it, ei);

                // "v" should be unique
                loweredValue = Convert.ToInt32(it).ToString().ToLower();
                // The number key is the decimal Int32 text, so "2" matches but "02" or "0x2" do
                // not. Convert.ToInt32 throws OverflowException for a member outside the Int32
                // range, and that fails type initialization.
                if (!_LookupValues.ContainsKey(loweredValue))
                {
                    _LookupValues.Add(loweredValue, (T)it);
                }

                // "Key" should be unique
                loweredValue = ei.Value.ToString().ToLower();
                // ei.Value.ToString() gives the member name, so a member FirstName is registered
                // under "firstname".
                if (!_LookupValues.ContainsKey(loweredValue))
                {
                    _LookupValues.Add(loweredValue, (T)it);
                }

                // "XmlName" should be unique
                if (ei.XmlName != null)
                {
                    loweredValue = ei.XmlName.ToLower();
                    if (!_LookupValues.ContainsKey(loweredValue))
                    {
                        _LookupValues.Add(loweredValue, (T)it);
                    }
                }

                // "DefaultDescription" should be unique
                loweredValue = ei.DefaultDescription.ToLower();
                // When an EnumInformationAttribute is present, this key and the WithSpaces key
                // below are the same text, so the second check finds it already present.
                if (!_LookupValues.ContainsKey(loweredValue))
                {
                    _LookupValues.Add(loweredValue, (T)it);
                }

                // "WithSpaces" should be unique
                loweredValue = ei.WithSpaces.ToLower();
                if (!_LookupValues.ContainsKey(loweredValue))
                {
                    _LookupValues.Add(loweredValue, (T)it);
                }
            }

            // List.Sort is not stable, so members with equal Order may come out in any relative
            // order. Ties occur when attributes assign the same Order, or an Order equal to
            // another member's numeric value.
            _List.Sort(delegate(EnumInformation x, EnumInformation y) {
                return ((x.Order).CompareTo(y.Order));
            });
        }

        #endregion Class "constructor"

        #region Private methods
        /// <summary>
        /// Puts a space before each run of capitals and trims the leading space. For "FirstName"
        /// the first match is "" plus "F" and the second is "irst" plus "N", giving " First Name"
        /// and then "First Name". A run of capitals stays together: in "HTTPServer" the run "HTTPS"
        /// matches as one piece, and the result is "HTTPServer" unchanged.
        /// </summary>
        private static string RemoveTitleCase(string value)
        {
            return Regex.Replace(value, "(?<begin>(\\w*?))(?<end>[A-Z]+)", string.Format("${{begin}}{0}${{end}}", " ")).Trim();
        }

        #endregion Private methods

        #region public static methods

        public static string Description(T value)
        {
            return EnumExt<T>.Description(value, true);
        }

        /// <summary>
        /// Returns an empty string for a value that has no entry, such as a combination of flags or
        /// a cast number that no member defines.
        /// </summary>
        public static string Description(T value, bool addSpaceBetweenWords)
        {
            string retVal = string.Empty;

            if (_Descriptions.ContainsKey(value))
            {
                retVal = (addSpaceBetweenWords) ? _Descriptions[value].WithSpaces : _Descriptions[value].DefaultDescription;
            }

            return retVal;
        }

        /// <summary>
        /// Counts distinct values, so aliased members are counted once.
        /// </summary>
        public static int Count()
        {
            return _Descriptions.Count;
        }

        /// <summary>
        /// Matches case-insensitively against any registered spelling, and null is treated like an
        /// empty string. For Red = 1 with XmlEnum "r", the inputs "RED", "1" and "r" all return
        /// Red. A miss throws EnumParseException, whose message shows the lowercased input.
        /// </summary>
        public static T Parse(string value)
        {
            // remove case
            value = (value ?? string.Empty).ToLower();
            
            T retVal;

            if (_LookupValues.ContainsKey(value))
            {
                retVal = _LookupValues[value];
            }
            else
            {
                throw new EnumParseException(string.Format("No Match for \"{0}\" in \"{1}\"", value, typeof(T).Name));
            }

            return retVal;
        }

        /// <summary>
        /// Uses the same lookup as Parse, but a miss returns defaultValue instead of throwing.
        /// </summary>
        public static T Parse(string value, T defaultValue)
        {
            // remove case
            value = (value ?? string.Empty).ToLower();
            
            T retVal;

            if (_LookupValues.ContainsKey(value))
            {
                retVal = _LookupValues[value];
            }
            else
            {
                retVal = defaultValue;
            }

            return retVal;
        }

        /// <summary>
        /// On a miss parsedValue is default(T): the zero value for an enum, or null when T is
        /// nullable.
        /// </summary>
        public static bool TryParse(string value, out T parsedValue)
        {
            bool retVal = false;
            
            // remove case
            value = (value ?? string.Empty).ToLower();

            if (_LookupValues.ContainsKey(value))
            {
                parsedValue = _LookupValues[value];
                retVal = true;
            }
            else
            {
                parsedValue = default(T);
            }

            return retVal;
        }

        public static List<T> ToList()
        {
            return EnumExt<T>.ToList(false);
        }

        /// <summary>
        /// Values come out in Order sequence. With activeOnly, members whose attribute set Active
        /// to false are left out.
        /// </summary>
        public static List<T> ToList(bool activeOnly)
        {
            List<T> retVal = new List<T>();

            foreach (EnumInformation ei in _List)
            {
                if (!activeOnly || (activeOnly && ei.Active))
                {
                    retVal.Add(ei.Value);
                }
            }

            return retVal;
        }

        public static List<string> ToStringList()
        {
            return EnumExt<T>.ToStringList(true);
        }

        public static List<string> ToStringList(bool addSpaceBetweenWords)
        {
            return EnumExt<T>.ToStringList(addSpaceBetweenWords, false);
        }

        public static List<string> ToStringList(bool addSpaceBetweenWords, bool activeOnly)
        {
            List<string> retVal = new List<string>();

            foreach (EnumInformation ei in _List)
            {
                if (!activeOnly || ei.Active)
                {
                    retVal.Add((addSpaceBetweenWords) ? ei.WithSpaces : ei.DefaultDescription);
                }
            }

            return retVal;
        }

        public static Dictionary<string, string> ToStringDictionary()
        {
            return EnumExt<T>.ToStringDictionary(true);
        }

        public static Dictionary<string, string> ToStringDictionary(bool addSpaceBetweenWords)
        {
            return EnumExt<T>.ToStringDictionary(addSpaceBetweenWords, false);
        }

        public static Dictionary<string, string> ToStringDictionary(bool addSpaceBetweenWords, bool useDescriptionAsKey)
        {
            return ToStringDictionary(addSpaceBetweenWords, useDescriptionAsKey, false);
        }

        /// <summary>
        /// The key is the member name, or, with useDescriptionAsKey, the chosen description.
        /// Dictionary.Add throws ArgumentException if two included members produce the same
        /// description key.
        /// </summary>
        public static Dictionary<string, string> ToStringDictionary(bool addSpaceBetweenWords, bool useDescriptionAsKey, bool activeOnly)
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            string description;
            string key;
            foreach (EnumInformation ei in _List)
            {
                description = (addSpaceBetweenWords) ? ei.WithSpaces : ei.DefaultDescription;
                key = (useDescriptionAsKey) ? description : ei.Value.ToString();
                
                if (!activeOnly || (activeOnly && ei.Active))
                {
                    retVal.Add(key, description);
                }
            }

            return retVal;
        }

        public static Dictionary<int, string> ToDictionary()
        {
            return EnumExt<T>.ToDictionary(true);
        }

        public static Dictionary<int, string> ToDictionary(bool addSpaceBetweenWords)
        {
            return EnumExt<T>.ToDictionary(addSpaceBetweenWords, false);
        }

        /// <summary>
        /// Keys are Convert.ToInt32 of each value. _List holds distinct values, so Add cannot
        /// collide here.
        /// </summary>
        public static Dictionary<int, string> ToDictionary(bool addSpaceBetweenWords, bool activeOnly)
        {
            Dictionary<int, string> retVal = new Dictionary<int, string>();

            foreach (EnumInformation ei in _List)
            {
                if (!activeOnly || (activeOnly && ei.Active))
                {
                    retVal.Add(Convert.ToInt32(ei.Value), (addSpaceBetweenWords) ? ei.WithSpaces : ei.DefaultDescription);
                }
            }

            return retVal;
        }

        public static Dictionary<T, string> ToValueDictionary()
        {
            return EnumExt<T>.ToValueDictionary(true);
        }

        public static Dictionary<T, string> ToValueDictionary(bool addSpaceBetweenWords)
        {
            return EnumExt<T>.ToValueDictionary(addSpaceBetweenWords, false);
        }

        public static Dictionary<T, string> ToValueDictionary(bool addSpaceBetweenWords, bool activeOnly)
        {
            Dictionary<T, string> retVal = new Dictionary<T, string>();

            foreach (EnumInformation ei in _List)
            {
                if (!activeOnly || (activeOnly && ei.Active))
                {
                    retVal.Add(ei.Value, (addSpaceBetweenWords) ? ei.WithSpaces : ei.DefaultDescription);
                }
            }

            return retVal;
        }

        #endregion public static methods

        #region Support types

        //Class to allow for Friendly Description values
        public class EnumInformation
        {
            public T Value { get; set; }
            public string XmlName { get; set; }
            public string DefaultDescription { get; set; }
            public string WithSpaces { get; set; }
            public bool Active { get; set; }
            /// <summary>
            /// Order is the sort key for _List and defaults to the member's numeric value.
            /// </summary>
            public int Order { get; set; }

            internal EnumInformation(T value, string defaultDescription, string withSpaces, bool active, int order)
            {
                this.Value = value;
                this.DefaultDescription = defaultDescription;
                this.WithSpaces = withSpaces;
                this.Active = active;
                this.Order = order;
            }

            /// <summary>
            /// The default entry uses the member name as plain text and its RemoveTitleCase split
            /// as spaced text. Active is true, and Order is the value as an Int32.
            /// </summary>
            internal EnumInformation(T value)
                : this(value, value.ToString(), EnumExt<T>.RemoveTitleCase(value.ToString()), true, Convert.ToInt32(value))
            {
            }
        }

        #endregion Support types
    }
}
