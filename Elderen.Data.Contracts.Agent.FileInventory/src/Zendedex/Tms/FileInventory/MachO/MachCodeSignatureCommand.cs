using System.IO;

namespace Zendedex.Tms.FileInventory.MachO
{
    /// <summary>
    /// Defines a code signature command for a linked image
    /// </summary>
    internal class MachCodeSignatureCommand
    {
        /// <summary>
        /// Provides the file offset of the linkedit_data_command.
        /// </summary>
        public uint FileOffset { get; private set; }

        /// <summary>
        /// Provides the file size of the data in the __LINKEDIT segment.
        /// </summary>
        public uint DataSize { get; private set; }

        /// <summary>
        /// Derive a new instance of this class from the data in the specified file
        /// stream at the current stream position.
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="bitsReversed"></param>
        public static MachCodeSignatureCommand GetCodeSignatureCommandFromFileStream(FileStream fs, bool bitsReversed)
        {
            // Reads the two fields that follow the load command's type and size, so the stream
            // must sit just past the LoadCommand header. Returns null if either read fails.
            if (!Deserialization.TryGetNextUInt(fs, bitsReversed, out var fileOffset))
            {
                return null;
            }

            if (!Deserialization.TryGetNextUInt(fs, bitsReversed, out var dataSize))
            {
                return null;
            }

            return new MachCodeSignatureCommand
            {
                FileOffset = fileOffset,
                DataSize = dataSize
            };
        }
    }
}
