using System.IO;
using Zendedex.Tms.FileInventory.MachO;
using Elderen.Diagnostics;

namespace Zendedex.Tms.FileInventory.MachO
{
    /// <summary>
    /// Defines a 64-bit segment load command of a Mach-O file.
    /// </summary>
    internal sealed class SegmentCommand
    {
        /// <summary>
        /// The segment name is a fixed 16-byte field, NUL-padded.
        /// </summary>
        private const uint SegmentNameLength = 16;

        /// <summary>
        /// The name of the segment, with a maximum of <see cref="SegmentNameLength"/> bytes.
        /// </summary>
        public string SegmentName { get; private set; }

        /// <summary>
        /// The address of the segment in memory when mapped into memory.
        /// </summary>
        public ulong SegmentMemoryAddress { get; private set; }

        /// <summary>
        /// The size of how much memory is allocated to this segment. Must be page-aligned whenever
        /// the segment contains code or is loaded from the executable file.
        /// </summary>
        public ulong SegmentMemorySize { get; private set; }

        /// <summary>
        /// The file offset within the Mach-O file of the section's data.
        /// </summary>
        public ulong SegmentFileOffset { get; private set; }

        /// <summary>
        /// The size of the memory in the file of the section's data. A segment has a
        /// number of bytes on disk that are represented by this field, but to run,
        /// the loader allocates enough memory addresses for the number of bytes in
        /// the virtual memory size field.
        /// </summary>
        public ulong SegmentFileSize { get; private set; }

        /// <summary>
        /// The maximum permitted virtual memory protection for this segment.
        /// </summary>
        /// <seealso cref="VirtualMachineProtections"/>
        public VirtualMachineProtections MaximumVmProtection { get; private set; }

        /// <summary>
        /// The minimum permitted virtual memory protection for this segment.
        /// </summary>
        /// <seealso cref="VirtualMachineProtections"/>
        public VirtualMachineProtections InitialVmProtection { get; private set; }

        /// <summary>
        /// The number of sections contained by this segment.
        /// </summary>
        public uint NumberOfSections { get; private set; }

        /// <summary>
        /// Flag bits describing segment usage.
        /// </summary>
        public uint Flags { get; private set; }

        /// <summary>
        /// Derive a new instance of this class from the data in the specified file
        /// stream at the current stream position.
        /// </summary>
        public static SegmentCommand GetSegmentCommandFromFileStream(FileStream fs, bool reverseBytes)
        {
            // Reads the 64-bit segment body after the command's eight-byte type and size: a
            // 16-byte name, four 8-byte values and four 4-byte values, 64 bytes in all. The stream
            // is left at the first section record.
            try
            {
                if (!Deserialization.TryGetAsciiString(fs, SegmentNameLength, out var segmentName))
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

                if (!Deserialization.TryGetNextULong(fs, reverseBytes, out var fileOffset))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextULong(fs, reverseBytes, out var fileSize))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var vmProtectionMaximum))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var vmProtectionInitial))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var numberOfSections))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, reverseBytes, out var flags))
                {
                    return null;
                }

                return new SegmentCommand
                {
                    SegmentName = segmentName,
                    SegmentMemoryAddress = memoryAddress,
                    SegmentMemorySize = memorySize,
                    SegmentFileOffset = fileOffset,
                    SegmentFileSize = fileSize,
                    MaximumVmProtection = (VirtualMachineProtections) vmProtectionMaximum,
                    InitialVmProtection = (VirtualMachineProtections) vmProtectionInitial,
                    NumberOfSections = numberOfSections,
                    Flags = flags
                };
            }
            catch (System.Exception ex)
            {
                Logger.Exception(ex, "Unable to parse segment command from file stream.");
            }

            return null;
        }
    }
}
