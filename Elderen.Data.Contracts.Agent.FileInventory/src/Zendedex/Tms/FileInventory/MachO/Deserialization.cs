/*
 * Reads fixed-size integers and strings from the current position of a file stream, with each call
 * advancing the stream past what it read; the Mach-O parsers call these in field order. Every read
 * goes through TryReadBytes, which refuses to run past the end of the file and gives up after a
 * one-second wait. Every method reports failure by returning false rather than by throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Elderen.Diagnostics;

namespace Zendedex.Tms.FileInventory.MachO
{
    /// <summary>
    /// Provides deserialization of various types from a file stream.
    /// </summary>
    public static class Deserialization
    {
        private const int UnsignedIntByteCount = 4;
        private const int UnsignedLongByteCount = 8;
        /// <summary>
        /// In milliseconds, as passed to Task.Wait.
        /// </summary>
        private const int MaxWaitForRead = 1000;

        public static bool TryGetNextUInt(FileStream fs, bool reverseBytes, out uint result)
        {
            result = 0;
            if (!TryReadBytes(fs, UnsignedIntByteCount, out var data))
            {
                return false;
            }

            // BitConverter uses the host's byte order, and reversing flips it; on a little-endian
            // host, bytes 01 00 00 00 give 1 as read and 0x01000000 when reversed.
            if (reverseBytes)
            {
                Array.Reverse(data);
            }

            result = BitConverter.ToUInt32(data, 0);
            return true;
        }

        public static bool TryGetNextULong(FileStream fs, bool reverseBytes, out ulong result)
        {
            result = 0;
            if (!TryReadBytes(fs, UnsignedLongByteCount, out var data))
            {
                return false;
            }

            if (reverseBytes)
            {
                Array.Reverse(data);
            }

            result = BitConverter.ToUInt64(data, 0);
            return true;
        }

        public static bool TryGetAsciiString(FileStream fs, uint size, out string result)
        {
            return TryGetString(fs, Encoding.ASCII, size, out result);
        }

        public static bool TryGetUtf8String(FileStream fs, uint size, out string result)
        {
            return TryGetString(fs, Encoding.UTF8, size, out result);
        }

        public static bool TryGetString(FileStream fs, Encoding encoding, uint maxByteLength, out string result)
        {
            result = null;
            if (!TryReadBytes(fs, maxByteLength, out var bytes))
            {
                return false;
            }

            // The whole fixed-size field is consumed even when the text is shorter, and only
            // trailing NULs are trimmed. For example, a 16-byte field holding "__TEXT" and ten
            // NULs yields "__TEXT".
            result = encoding.GetString(bytes).TrimEnd('\0');
            return true;
        }

        public static bool TryReadBytes(FileStream fs, uint numBytesToRead, out byte[] data)
        {
            data = Array.Empty<byte>();
            try
            {
                // The size is checked before allocating, so a size from a damaged file cannot
                // request more than what remains of the file; here nothing is read and the
                // position is unchanged.
                if (numBytesToRead > int.MaxValue || numBytesToRead > fs.Length - fs.Position)
                {
                    return false;
                }

                var buffer = new byte[(int) numBytesToRead];
                // data is assigned before the read, so after a short read or a timeout the out
                // value holds a partly filled buffer; callers must ignore it when false is
                // returned.
                data = buffer;
                using (var cts = new CancellationTokenSource())
                {
                    var readTask = fs.ReadAsync(buffer, 0, (int) numBytesToRead, cts.Token);
                    if (readTask.Wait(MaxWaitForRead))
                    {
                        // A short read counts as failure even though the stream has already
                        // advanced past the bytes that were read.
                        return readTask.Result == numBytesToRead;
                    }

                    cts.Cancel();
                    Logger.Info("Timed out trying to read from file.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Info("Unable to read from file: " + ex.Message + ".");
                return false;
            }
        }
    }
}
