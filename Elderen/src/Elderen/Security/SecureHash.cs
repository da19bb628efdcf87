/*
 * Issues and checks short numeric challenge codes tied to a computer GUID and a five-minute UTC
 * time block. GenerateAuthCode draws a two-digit nonce and computes an HMAC-SHA1, keyed by the
 * GUID, over the GUID, the time block and the nonce. It writes decimal digits taken from a window
 * of that hash and then appends the nonce. VerifyAuthCode splits off the nonce and recomputes the
 * digits for the current block, then for the previous one. GenerateVerifyCode HMACs the verified
 * digits with a caller secret.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Elderen.Security {
	public class SecureHash {
        public static string GenerateAuthCode(Guid computerId, int totalLength = 6) {
            // The minimum is two hash digits plus the two-digit nonce, so totalLength must be at
            // least 4.
            var length = 2 + NONCE_LENGTH;
            if (totalLength < length)
                throw new ArgumentException(String.Format("totalLength should be greater than  or equal to {0}", length));
            DateTime currTimeBlock = GetCurrentTimeBlock();
            String noncePart = GenerateNonce();
            // With the default of 6 this gives 4 hash digits followed by the nonce. The nonce goes
            // last because VerifyAuthCode reads it from the end.
            var result = GetHashPart(computerId, currTimeBlock, noncePart, totalLength - NONCE_LENGTH);
            return result + noncePart;
        }

        public static string GenerateVerifyCode(string secret, Guid computerId, string authCode, int maxLength = 12) {
            if (maxLength < 4)
                throw new ArgumentException("maxLength should be greater than or equal to 4");
            // Throws before the secret is used if the code does not verify. Only the hash digits,
            // without the nonce, go into the verify code.
            var authCodeStripped = VerifyAuthCode(computerId, authCode);
            // maxLength is handed to ToBase36String, which decides how it limits the output.
            return GetSecureHash(secret, authCodeStripped).ToBase36String(maxLength);
        }

        public static byte[] GetSecureHash(string secret, string data) {
            // The key is the UTF-8 bytes of the secret. The HMAC object is disposed once the
            // 20-byte digest is computed.
            using (var myhmacsha1 = new HMACSHA1(Encoding.UTF8.GetBytes(secret))) {
                return myhmacsha1.ComputeHash(Encoding.UTF8.GetBytes(data));
            }
        }

        public static string VerifyAuthCode(Guid computerId, string authCode) {
            if (String.IsNullOrEmpty(authCode))
                throw new ArgumentNullException("authCode");
            // Dashes are removed, so a grouped form such as "12-34-56" verifies like "123456". The
            // length check applies to the stripped text.
            var authCodeStripped = authCode.Replace("-", "");
            if (authCodeStripped.Length <= NONCE_LENGTH)
                throw new ArgumentException(String.Format("authCode length should be greater than {0}", NONCE_LENGTH));
            // The last NONCE_LENGTH characters are the nonce and everything before them is the
            // hash part.
            var authCodePart = authCodeStripped.Substring(0, authCodeStripped.Length - NONCE_LENGTH);
            var noncePart = authCodeStripped.Substring(authCodeStripped.Length - NONCE_LENGTH, NONCE_LENGTH);

            DateTime currTimeBlock = GetCurrentTimeBlock();
            // Recomputes the digits with the same length as the supplied part, so codes of any
            // generated length can be checked.
            var hashPartCurr = GetHashPart(computerId, currTimeBlock, noncePart, authCodePart.Length);
            if (!hashPartCurr.Equals(authCodePart)) {
                // Example: a code made at 10:02 belongs to block 10:10. At 10:08 the current block
                // is 10:15 but the previous block is 10:10, so it matches. At 10:11 the blocks are
                // 10:20 and 10:15, so it fails.
                DateTime prevTimeBlock = GetPreviousTimeBlock();
                hashPartCurr = GetHashPart(computerId, prevTimeBlock, noncePart, authCodePart.Length);
            }
            if (!hashPartCurr.Equals(authCodePart))
                throw new SecureHashChallengeValidationFailedExceptionException(
                    "Unable to verify hash part");
            // Returns the hash digits without the nonce. GenerateVerifyCode relies on this.
            return hashPartCurr;
        }

        public static string GetHashPart(Guid computerId, DateTime currTimeBlock, string noncePart, int maxLength) {
            // Minute resolution is enough because blocks are rounded to five-minute boundaries.
            var currTimeBlockString = currTimeBlock.ToString("yyyy-MM-dd HH:mm");
            // Both generation and verification must build exactly this "guid+time+nonce" string,
            // or the digits will differ.
            var hash = SecureHash.GetSecureHash(computerId.ToString(), String.Format("{0}+{1}+{2}", computerId, currTimeBlockString, noncePart));
            // The nonce must be numeric, or Int32.Parse throws FormatException. With the 20-byte
            // SHA-1 digest, nonce "45" gives window start 45 % 20 = 5.
            var windowStart = Int32.Parse(noncePart) % hash.Length;
            return GetWindowedHashPart(hash, windowStart, maxLength);
        }

        public static DateTime GetCurrentTimeBlock() {
            // Rounds now plus five minutes up to the next boundary, so 10:02 gives 10:10 and 10:05
            // exactly gives 10:10.
            return RoundUp(DateTime.UtcNow.AddMinutes(5), TimeSpan.FromMinutes(5));
        }

        public static DateTime GetPreviousTimeBlock() {
            // Rounds now up without the offset, so 10:02 gives 10:05. This is the block just
            // before GetCurrentTimeBlock's.
            return RoundUp(DateTime.UtcNow, TimeSpan.FromMinutes(5));
        }

        internal static string GetWindowedHashPart(byte[] hash, int windowStart, int maxLength) {
            var result = new StringBuilder();
            for (var i = 0; i < maxLength; i++) {
                // The index wraps modulo the hash length, so windows near the end continue from
                // byte 0.
                var index = (i + windowStart) % hash.Length;
                var c = hash[index];
                // Appending a byte writes its decimal text, which is one to three digits, not a
                // single character.
                result.Append(c);
            }
            // Example: bytes [12, 200, 5], start 1, maxLength 4 build "200512200", which is cut to
            // "2005".
            return result.ToString(0, Math.Min(result.Length, maxLength));
        }

        public static string GenerateNonce() {
            // Padding keeps the nonce exactly NONCE_LENGTH characters, so 7 becomes "07".
            // VerifyAuthCode depends on that fixed width.
            return RANDOM.Next(99).ToString().PadLeft(NONCE_LENGTH, '0');
        }

        public static DateTime RoundUp(DateTime dt, TimeSpan d) {
            // Integer ceiling to a multiple of d. A value already on a boundary is unchanged, and
            // the DateTime Kind is kept.
            return new DateTime((dt.Ticks + d.Ticks - 1) / d.Ticks * d.Ticks, dt.Kind);
        }

        /// <summary>
        /// Generation and parsing share this length, so changing it changes the format of every
        /// code.
        /// </summary>
        private static readonly int NONCE_LENGTH = 2;
        private static readonly SecureRandom RANDOM = new SecureRandom();
    }
}
