/*
 * Produces random integers and GUIDs from the platform RandomNumberGenerator. Each call creates
 * and disposes its own generator, so no state is shared between calls.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Elderen.Security {
	public class SecureRandom {
        public int Next(int max) {
            if (max < 1) {
                throw new ArgumentOutOfRangeException("max", max, "max must be greater than zero.");
            }

            byte[] randomBuffer = new byte[4];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                rng.GetBytes(randomBuffer);
            }

            // The multiply is done in long so it cannot overflow before the divide. For example,
            // an absolute value of 1073741823 with max 99 gives 49.
            return (int)(((long)Math.Abs(BitConverter.ToInt32(randomBuffer, 0)) * max) / int.MaxValue);
        }

        public static Guid NewGuid() {
            byte[] randomBuffer = new byte[16];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                rng.GetBytes(randomBuffer);
            }

            // All 16 bytes are random and are used unchanged as the GUID's bytes.
            return new Guid(randomBuffer);
        }
    }
}
