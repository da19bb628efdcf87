/*
 * Builds and caches the pool of characters a password may be drawn from, for a combination of
 * PasswordCharsets flags. GetCharset walks the enum members other than None and appends the
 * characters of each set the combination includes, tagging each character with its set. It also
 * counts how many sets it used. Results are cached per flag combination, so repeated calls with
 * the same flags return the same instance. Callers index the pool by position and can read which
 * sets it spans.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Zendedex.Utils
{
    public sealed class PasswordCharset
    {
        public PasswordCharsets Charsets => _charsetFlags;

        public int CharsetsCount => _charsetsCount;

        /// <summary>
        /// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
        /// </summary>
        public PasswordCharsetEntry this[ int index ] => _entries[ index ];

        public int Count => _entries.Count;

        #region Stuff
        private readonly IList<PasswordCharsetEntry> _entries;
        private readonly PasswordCharsets _charsetFlags;
        private readonly int _charsetsCount;

        public PasswordCharset(PasswordCharsets charsets, int charsetsCount, IEnumerable<PasswordCharsetEntry> entries)
        {
            _charsetFlags = charsets;
            _charsetsCount = charsetsCount;
            // Copies the entries, so later changes to the caller's sequence leave this pool
            // unchanged.
            _entries = new List<PasswordCharsetEntry>( entries );
        }
        #endregion

        #region Static Sets
        public static char[] UpperCase = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
        public static char[] LowerCase = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
        public static char[] Numbers = "0123456789".ToCharArray();
        public static char[] Symbols = "~!@#$%^&*()_-=+.,".ToCharArray();

        /// <summary>
        /// Maps each single set flag to its characters; GetCharset looks sets up here by flag.
        /// </summary>
        private static Dictionary<PasswordCharsets, char[]> _raw = new Dictionary<PasswordCharsets, char[]>()
        {
            {PasswordCharsets.UpperCase, UpperCase},
            {PasswordCharsets.LowerCase, LowerCase},
            {PasswordCharsets.Numbers, Numbers},
            {PasswordCharsets.Symbols, Symbols}
        };

        static readonly ConcurrentDictionary<PasswordCharsets, PasswordCharset> _charsets = new ConcurrentDictionary<PasswordCharsets, PasswordCharset>();

        public static PasswordCharset GetCharset(PasswordCharsets charsets)
        {
            // Under concurrent first calls, GetOrAdd may run the factory more than once, but only
            // one result is stored and returned to all callers.
            return _charsets.GetOrAdd( charsets, cs =>
            {
                var entries = new List<PasswordCharsetEntry>();
                Int32 csc = 0;
                // For example, UpperCase | Numbers yields 26 letters plus 10 digits, 36 entries in
                // all, with CharsetsCount 2. Sets are appended in enum value order. None alone
                // yields an empty pool with a count of 0.
                foreach( var e in Enum.GetValues( typeof( PasswordCharsets ) ).Cast<PasswordCharsets>() )
                {
                    // None must be skipped, because HasFlag with a zero flag is true for every
                    // combination.
                    if (e == PasswordCharsets.None)
                    {
                        continue;
                    }

                    if (!cs.HasFlag(e))
                    {
                        continue;
                    }

                    AddCharset(_raw[e], e, entries);
                    ++csc;
                }

                return new PasswordCharset(cs, csc, entries);
            });
        }

        private static void AddCharset(char[] chars, PasswordCharsets charset, List<PasswordCharsetEntry> entries)
        {
            foreach (var c in chars)
            {
                entries.Add(new PasswordCharsetEntry(c, charset));
            }
        }
        #endregion

        /// <summary>
        /// Pairs a character with the set it came from, for example '7' with Numbers.
        /// </summary>
        public struct PasswordCharsetEntry
        {
            public Char Char { get; private set; }

            public PasswordCharsets Charset { get; private set; }

            public PasswordCharsetEntry(Char c, PasswordCharsets charset)
            {
                Char = c;
                Charset = charset;
            }
        }
    }
}
