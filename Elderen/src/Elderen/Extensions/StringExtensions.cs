/*
 * Small string helpers: keeping only name-safe characters, truncating, shortening with a trailing
 * ellipsis, copying into a SecureString and forcing a prefix.
 */
namespace Elderen.Extensions
{
    using System;
    using System.Security;

    public static class StringExtensions
    {
#region escape strings
        public static string EscapeName(this string name)
        {
            string escapedName = "";
            // Keeps letters, digits and underscores and drops everything else, so "a-b_c 1"
            // becomes "ab_c1". Char.IsLetterOrDigit also accepts non-Latin letters.
            foreach (char currentchar in name)
            {
                if (currentchar == '_')
                    escapedName += "_";
                else if(Char.IsLetterOrDigit(currentchar))
                    escapedName += currentchar.ToString();
                // else default to blank
            }

            return escapedName;
        }

#endregion escape strings

#region max length
        public static string WithMaxLength(this string s, int maxLength)
        {
            if (s == null) throw new ArgumentNullException("s");
            if (maxLength < 0)
            {
                throw new ArgumentException("maxLength must be 0 or greater.", "maxLength");
            }

            // If the length of the given string is greater than what we need, truncate it.
            if (s.Length > maxLength)
            {
                s = s.Substring(0, maxLength);
            }
            return s;
        }
#endregion max length

#region Ellipses

        /// <summary>
        /// The result is at most n characters including the three dots, so ("Hello world", 8) gives
        /// "Hello...". When n is 1 to 3 and s is longer, only dots fit, so n = 2 gives "..". A
        /// negative n reaches new string('.', n), which throws ArgumentOutOfRangeException.
        /// </summary>
        public static string LeftWithElipses(this string s, int n)
        {
            if ((string.IsNullOrEmpty(s)) || (n == 0))
            {
                return "";
            }
            else if (s.Length <= n)
            {
                return s;
            }
            else if (n <= 3)
            {
                return new string('.', n);
            }
            else
            {
                return s.Substring(0, n - 3) + "...";
            }
        }

        public static string LeftWithElipses(this object o, int n)
        {
            if (o == null)
            {
                return "";
            }
            else
            {
                // Strings pass through as they are; any other object is shortened by its ToString
                // text.
                return LeftWithElipses(o as string ?? o.ToString(), n);
            }
        }
#endregion Ellipses

#region To SecureString
        public static SecureString ToSecureString(this string s)
        {
            // create a SecureString
            var str = new SecureString();
            foreach (char c in s)
            {
                str.AppendChar(c);
            }
            return str;
        }

#endregion To SecureString
        public static string EnsureStartsWith(this string s, string startsWith, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
        {
            if (string.IsNullOrEmpty(s)) return startsWith; // add missing prefix

            var location = s.IndexOf(startsWith, comparison);
            if (location != 0)
            {
                return startsWith + s; // add missing prefix
            }

            return s; // return input
        }
    }
}
