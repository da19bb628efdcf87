using System.IO;
using Zendedex.Tms.FileInventory.MachO;
using Elderen.Diagnostics;

namespace Zendedex.Tms.FileInventory.MachO
{
    /// <summary>
    /// Defines a Mach-O file's header for load commands. A load command
    /// is merely a type and a length with an unknown number of bytes following
    /// it to be interpreted as the body of the command.
    /// </summary>
    internal sealed class LoadCommand
    {
        /// <summary>
        /// Identifies what type of information is being carried in this load command.
        /// </summary>
        public MachLoadCommandType CommandType { get; private set; }

        /// <summary>
        /// Provides the total number of bytes of this load command including this stucture
        /// and the contents that are to follow. Also serves as an offset to the next load
        /// command.
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public uint CommandSize { get; private set; }

        /// <summary>
        /// Derive a new instance of this class from the data in the specified file
        /// stream at the current stream position.
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="reverseBytes"></param>
        internal static LoadCommand GetLoadCommandFromFileStream(FileStream fs, bool reverseBytes)
        {
            // Reads only the eight-byte type and size header; the stream is left at the command
            // body, so callers skip from the command's start position by CommandSize.
            try
            {
                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var command))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var size))
                {
                    return null;
                }

                return new LoadCommand
                {
                    CommandType = (MachLoadCommandType) command,
                    CommandSize = size
                };
            }
            catch (System.Exception ex)
            {
                Logger.Exception(ex, "Unable to parse load command from file stream.");
            }

            return null;
        }
    }
}
