/*
 * Builds random strings from character sets. SimpleRandomString draws each character index from
 * one shared RandomNumberGenerator through GetInt32, which redraws high values so that every index
 * is equally likely. The Secure methods build a character set, and
 * SecureRandomStringFromCharacters then fills a maxSize byte array from a fresh generator per call
 * and maps each byte to a character by remainder. Both paths accept lengths from 1 to 32768 and
 * return exactly that many characters.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Elderen.Utils
{
    public class KeyGenerator
    {
        public static string SimpleUpperCaseAlphaNumericRandomString(int length)
        {
            return SimpleRandomString(length, "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
        }

        /// <summary>
        /// Enumerable.Repeat yields the set length times, and Select draws a new index for each
        /// copy. An empty set makes GetInt32 divide by zero, and a null set throws.
        /// </summary>
        public static string SimpleRandomString(int length, string characterSet)
        {
            if (length <= 0)
            {
                throw new ArgumentException("length must be greater than 0", "length");
            }
            if (length > 32768)
            {
                throw new ArgumentException("length must be less than 32768", "length");
            }
            return new string(Enumerable.Repeat(characterSet, length)
                .Select(s => s[GetInt32(s.Length)]).ToArray());
        }

        /// <summary>
        /// A uniform random integer from 0 to toExclusive - 1 (RandomNumberGenerator.GetInt32 is not in .NET Framework).
        /// </summary>
        private static int GetInt32(int toExclusive)
        {
            var bytes = new byte[4];
            // limit is the largest multiple of toExclusive not above uint.MaxValue, and values at
            // or above it are redrawn. For 36 characters, uint.MaxValue % 36 is 3, so limit is
            // 4294967292 and only the top four values are rejected, leaving 36 equal blocks.
            uint limit = uint.MaxValue - uint.MaxValue % (uint)toExclusive;
            uint value;
            do
            {
                Rng.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);
            return (int)(value % (uint)toExclusive);
        }

        /// <summary>
        /// One generator for every draw; its GetBytes is thread-safe.
        /// </summary>
        private static readonly RandomNumberGenerator Rng = RandomNumberGenerator.Create();

        public static string SecureAlphaNumericRandomString(int maxSize)
        {
            char[] chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".ToCharArray();

            return SecureRandomStringFromCharacters(maxSize, chars);
        }

        public static string SecureRandomString(int maxSize)
        {
            char[] chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789~!@#$%^&*()_-=+.,".ToCharArray();

            return SecureRandomStringFromCharacters(maxSize, chars);
        }

        /// <summary>
        /// Sets are joined in a fixed order: upper case, lower case, digits, symbols. Disabling all
        /// four throws before any draw. Any single set has at least 10 characters, so it passes the
        /// minimum-size check below.
        /// </summary>
        public static string SecureRandomString(int maxSize, bool useUpperCase, bool useLowerCase, bool useNumbers, bool useSymbols)
        {
            var characterSet = "";

            if (useUpperCase)
            {
                characterSet += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            }

            if (useLowerCase)
            {
                characterSet += "abcdefghijklmnopqrstuvwxyz";
            }

            if (useNumbers)
            {
                characterSet += "0123456789";
            }

            if (useSymbols)
            {
                characterSet += "~!@#$%^&*()_-=+.,";
            }

            if (characterSet.Length == 0)
            {
                throw new ArgumentException("can not set upper case, lower case, numbers, and symbols all to false");
            }

            var chars = characterSet.ToCharArray();

            return SecureRandomStringFromCharacters(maxSize, chars);
        }

        public static string SecureRandomStringFromCharacters(int maxSize, char[] chars)
        {
            if (maxSize <= 0)
            {
                throw new ArgumentException("maxSize must be greater than 0", "maxSize");
            }
            if (maxSize > 32768)
            {
                throw new ArgumentException("maxSize must be less than 32768", "maxSize");
            }
            // At least five characters are required.
            if (chars.Length < 5)
            {
                throw new ArgumentException("chars array must have more than 5 characters", "chars");
            }

            var data = new byte[1];

            //RNGCryptoServiceProvider is IDisposable
            using (var crypto = RandomNumberGenerator.Create())
            {
                //get a first random seed to throw away, see: http://stackoverflow.com/questions/1057899/where-does-net-random-get-its-seed-from-http://stackoverflow.com/questions/7116775/net-seeding-issues-with-rngcryptoserviceprovider
                crypto.GetBytes(data);

                //now get actual bytes in a larger array for our final random value
                data = new byte[maxSize];

                crypto.GetBytes(data);
            }

            var result = new StringBuilder(maxSize);

            foreach (var b in data)
            {
                // Each byte picks chars[b % chars.Length]; for 62 characters, byte 200 gives index
                // 14, which is 'O'.
                result.Append(chars[b % chars.Length]);
            }

            return result.ToString();
        }
    }
}
