using System.IO;
using Elderen.Diagnostics;

namespace Zendedex.Tms.FileInventory.MachO
{
    /// <summary>
    /// A section describes where to find and how to load the data from a segment.
    /// </summary>
    /// <remarks>
    /// Each segment can have an unlimited number of sections of data, each belonging to a segment.
    /// </remarks>
    internal sealed class Section
    {
        /// <summary>
        /// Section and segment names in a section record are fixed 16-byte fields, NUL-padded when
        /// shorter.
        /// </summary>
        private const uint SectionNameLength = 16;

        /// <summary>
        /// Provides the name of the section with a potential size of <see cref="SectionNameLength"/>.
        /// </summary>
        public string SectionName { get; private set; }

        /// <summary>
        /// Provides the name of the segment that holds this section with a potential size
        /// of <see cref="SectionNameLength"/>.
        /// </summary>
        public string SegmentName { get; private set; }

        /// <summary>
        /// Provides the memory address of this section's data.
        /// </summary>
        public ulong MemoryAddress { get; private set; }

        /// <summary>
        /// Provides the size in bytes of this section's data.
        /// </summary>
        public ulong MemorySize { get; private set; }

        /// <summary>
        /// Provides the file offset with the containing file where this
        /// section's data is located.
        /// </summary>
        public uint FileOffset { get; private set; }

        /// <summary>
        /// Provides the section alignment for this section.
        /// </summary>
        public uint SectionAlignment { get; private set; }

        /// <summary>
        /// Provides the byte offset within the file where the relocation entries are located.
        /// If none, this value is 0.
        /// </summary>
        public uint RelationEntriesOffset { get; private set; }

        /// <summary>
        /// If <see cref="RelationEntriesOffset"/> is non-zero, this value provides the number
        /// of relocation entries.
        /// </summary>
        public uint NumberOfRelocationEntries { get; private set; }

        /// <summary>
        /// Miscellaneous attributes about the section's usage.
        /// </summary>
        /// <seealso cref="MachSectionType"/>
        /// <seealso cref="MachSectionAttribute"/>
        public uint Flags { get; private set; }

        /// <summary>
        /// Must be 0.
        /// </summary>
        public uint Reserved1 { get; private set; }

        /// <summary>
        /// Reserved. Must be 0.
        /// </summary>
        public uint Reserved2 { get; private set; }

        /// <summary>
        /// Reserved. Must be 0. 
        /// </summary>
        public uint Reserved3 { get; private set; }

        /// <summary>
        /// Derive a new instance of this class from the data in the specified file
        /// stream at the current stream position.
        /// </summary>
        public static Section GetSectionForFileStream(FileStream fs, bool reverseBytes)
        {
            // Reads one 80-byte 64-bit section record: two 16-byte names, two 8-byte values and
            // eight 4-byte values, in file order. Returns null if any field cannot be read.
            try
            {
                if (!Deserialization.TryGetAsciiString(fs, SectionNameLength, out var sectionName))
                {
                    return null;
                }

                if (!Deserialization.TryGetAsciiString(fs, SectionNameLength, out var segmentName))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextULong(fs, reverseBytes, out var memoryAddress))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextULong(fs, reverseBytes, out var memorySize))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var fileOffset))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var sectionAlignment))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var relationEntriesOffset))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var numberOfRelocationEntries))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var flags))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var reserved1))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var reserved2))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var reserved3))
                {
                    return null;
                }

                return new Section
                {
                    SectionName = sectionName,
                    SegmentName = segmentName,
                    MemoryAddress = memoryAddress,
                    MemorySize = memorySize,
                    FileOffset = fileOffset,
                    SectionAlignment = sectionAlignment,
                    RelationEntriesOffset = relationEntriesOffset,
                    NumberOfRelocationEntries = numberOfRelocationEntries,
                    Flags = flags,
                    Reserved1 = reserved1,
                    Reserved2 = reserved2,
                    Reserved3 = reserved3
                };
            }
            catch (System.Exception ex)
            {
                Logger.Exception(ex, "Unable to parse section for file stream.");
            }

            return null;
        }
    }
}
