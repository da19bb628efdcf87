using System;
using System.IO;
using Elderen.Diagnostics;

namespace Zendedex.Tms.FileInventory.MachO
{
    /// <summary>
    /// Describes the header of an Apple binary (EXE) file and contains structural data
    /// about the file.
    /// </summary>
    public class MachHeader
    {
        /// <summary>
        /// File header value indicating little-endian 32 bit.
        /// </summary>
        private const uint HeaderMagic32Bit = 0xFEEDFACE;

        /// <summary>
        /// File header value indicating big-endian 32 bit.
        /// </summary>
        private const uint HeaderCigam32Bit = 0xCEFAEDFE;

        /// <summary>
        /// File header value indicating little-endian 64 bit.
        /// </summary>
        private const uint HeaderMagic64Bit = 0xFEEDFACF;

        /// <summary>
        /// File header value indicating big-endian 64 bit.
        /// </summary>
        private const uint HeaderCigam64Bit = 0xCFFAEDFE;

        /// <summary>
        /// Identifies the file as a Mach-O file and gives its byte order.
        /// 
        /// Value is either <see cref="HeaderMagic32Bit"/>, <see cref="HeaderCigam32Bit"/>,
        /// <see cref="HeaderMagic64Bit"/>, or <see cref="HeaderCigam64Bit"/>.
        /// </summary>
        public uint Magic { get; set; }

        /// <summary>
        /// Specifies the target system used to build this executable.
        /// </summary>
        public MachCpuType CpuType { get; set; }

        /// <summary>
        /// Specifies the specific target system used to build this executable.
        /// </summary>
        public MachCpuSubType CpuSubType { get; set; }

        /// <summary>
        /// Describes what this Mach-O file actually represents in terms of usage.
        /// </summary>
        public MachFileType FileType { get; set; }

        /// <summary>
        /// The number of load commands after this header.
        /// </summary>
        public uint NumberOfCommands { get; set; }

        /// <summary>
        /// The size in bytes of all the load commands after this header.
        /// </summary>
        public uint SizeOfCommands { get; set; }

        /// <summary>
        /// Special configuration flags for this binary file.
        /// </summary>
        public MachHeaderFlags Flags { get; set; }

        /// <summary>
        /// Reserved, do not use. This field only appears in 64-bit header files.
        /// </summary>
        public uint Reserved { get; set; }

        /// <summary>
        /// Provides a hint that all bytes should be interpreted in the reverse order
        /// with which they were found in the file streamm due to this header's magic
        /// value being in CIGAM order.
        /// </summary>
        /// <remarks>
        /// It's not entirely clear how to read bits in "reverse order", but the original
        /// Objective-C source for this is available at:
        /// https://opensource.apple.com/source/xnu/xnu-1456.1.26/EXTERNAL_HEADERS/mach-o/loader.h.auto.html
        /// </remarks>
        /// <seealso cref="Deserialization"/>
        public bool BitsReversed { get; set; }

        /// <summary>
        /// Derive a new instance of this class from the header of the specified file.
        /// </summary>
        /// <param name="filePath"></param>
        internal static MachHeader GetHeaderForFile(string filePath)
        {
            // Opens the file read-only and shares it for reading; any open or parse error is
            // logged and turned into null.
            try
            {
                using (var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return GetHeaderFromFileStream(fs);
                }
            }
            catch (Exception ex)
            {
                Logger.Info("Error trying to get Mach-O header for file '" + filePath + "': " + ex.Message + ".");
            }

            return null;
        }

        /// <summary>
        /// Derive a new instance of this class from the data in the specified file
        /// stream at the current stream position.
        /// </summary>
        /// <param name="fs"></param>
        internal static MachHeader GetHeaderFromFileStream(FileStream fs)
        {
            // A null stream is a caller error and throws, unlike malformed file content, which
            // yields null.
            if (fs == null)
            {
                throw new ArgumentNullException(nameof(fs));
            }

            try
            {
                // The magic is read without reversal; which constant it matches then decides
                // whether every later field is reversed.
                if (!Deserialization.TryGetNextUInt(fs, false, out var magic))
                {
                    return null;
                }

                bool bitsReversed;
                switch (magic)
                {
                    case HeaderCigam32Bit:
                    case HeaderCigam64Bit:
                        bitsReversed = true;
                        break;

                    case HeaderMagic32Bit:
                    case HeaderMagic64Bit:
                        bitsReversed = false;
                        break;

                    // Any other first word means the file is not treated as Mach-O, including fat
                    // binaries whose magic is not one of the four constants.
                    default:
                        return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, bitsReversed, out var cpuType))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, bitsReversed, out var cpuSubType))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, bitsReversed, out var fileType))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, bitsReversed, out var commandCount))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, bitsReversed, out var commandSize))
                {
                    return null;
                }

                if (!Deserialization.TryGetNextUInt(fs, bitsReversed, out var flags))
                {
                    return null;
                }

                // Only 64-bit headers carry the reserved word, so the 32-bit header is 28 bytes
                // and the 64-bit header 32; the stream is left just past it, at the first load
                // command.
                var reserved = 0u;
                if ((magic == HeaderMagic64Bit || magic == HeaderCigam64Bit) &&
                    !Deserialization.TryGetNextUInt(fs, bitsReversed, out reserved))
                {
                    return null;
                }

                // The top byte of the CPU type and subtype holds capability flags, so masking with
                // 0x00ffffff keeps only the base value.
                return new MachHeader
                {
                    Magic = magic,
                    CpuType = (MachCpuType) (cpuType & 0x00ffffff),
                    CpuSubType = (MachCpuSubType) (cpuSubType & 0x00ffffff),
                    FileType = (MachFileType) fileType,
                    NumberOfCommands = commandCount,
                    SizeOfCommands = commandSize,
                    Flags = (MachHeaderFlags) flags,
                    Reserved = reserved,
                    BitsReversed = bitsReversed
                };
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Error trying to get Mach-O header for stream.");
            }

            return null;
        }
    }
}
