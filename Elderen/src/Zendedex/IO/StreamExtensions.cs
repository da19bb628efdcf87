/*
 * Fills a buffer completely from a stream by looping over Read, because one Read may return fewer
 * bytes than requested; if the stream ends first, an IOException is raised.
 */
using System;
using System.IO;

namespace Zendedex.IO
{
    public static class StreamExtensions
    {
        /// <summary>
        /// 16 KiB, which is 16384 bytes; ReadAll does not use it.
        /// </summary>
        public const int TempBufferSize = 16 * 1024;

        public static void ReadAll(this Stream stream, byte[] buffer)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }


            int totalRead = 0;
            while (totalRead < buffer.Length)
            {
                int remain = buffer.Length - totalRead;
                // remain never exceeds buffer.Length, so count always equals remain.
                int count = (buffer.Length < remain) ? buffer.Length : remain;

                int thisRead = stream.Read(buffer, totalRead, count);
                // A zero return means the stream ended; bytes already read stay in the buffer, and
                // the message's first number is always 0.
                if (thisRead == 0)
                {
                    //we are suppose to read from here but instead got zero.  That is considered an error
                    throw new IOException($"Failed to read from stream: read \"{thisRead}\" bytes when \"{remain}\" should remain");
                }

                totalRead += thisRead;
            }
        }
    }
}
