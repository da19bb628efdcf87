/*
 * Extracts the header, the embedded signature blob and the embedded property list from Mach-O
 * executables. Both extraction methods open the file read-only with shared reads and parse the
 * header at offset 0 to learn the byte order. They then walk the load commands, reading each
 * eight-byte command header and using its size to jump to the next. Any failed read ends the call
 * with null, and exceptions are logged and turned into null.
 */
using System;
using System.IO;
using Elderen.Diagnostics;
using Zendedex.PropertyLists;

namespace Zendedex.Tms.FileInventory.MachO
{
    public class MachOExecutableHelper : IMachOExecutableHelper
    {
        public MachHeader GetHeaderForExecutable(string fullFilePath)
        {
            return MachHeader.GetHeaderForFile(fullFilePath);
        }

        /// <summary>
        /// Walks the load commands to LC_CODE_SIGNATURE, reads the big-endian super-blob at its
        /// file offset, and returns the bytes of the CMS signature wrapper blob (magic 0xFADE0B01).
        /// Returns null when the file is missing, is not Mach-O, has no such command, or a read fails.
        /// </summary>
        public byte[] GetEmbeddedDigitalSignatureForExecutable(string fullFilePath)
        {
            // Returns early for a missing file; other I/O errors fall to the catch below.
            if (!File.Exists(fullFilePath))
            {
                return null;
            }

            try
            {
                using (var fs = File.Open(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var header = MachHeader.GetHeaderFromFileStream(fs);
                    if (header == null)
                    {
                        return null;
                    }

                    MachCodeSignatureCommand commandsSignatureCommand = null;

                    // The count comes from the header, so even a zero-sized command, which sends
                    // the position back to itself, ends after NumberOfCommands passes.
                    for (var i = 0; i < header.NumberOfCommands; i++)
                    {
                        // Recorded before the command header is read because CommandSize counts
                        // from the command's start; for example, a command at 0x20 with size 0x48
                        // puts the next one at 0x68.
                        var startPosition = fs.Position;

                        var command = LoadCommand.GetLoadCommandFromFileStream(fs, header.BitsReversed);
                        if (command == null)
                        {
                            return null;
                        }

                        if (command.CommandType == MachLoadCommandType.LC_CODE_SIGNATURE)
                        {
                            commandsSignatureCommand = MachCodeSignatureCommand.GetCodeSignatureCommandFromFileStream(fs, header.BitsReversed);
                            break;
                        }

                        // else skip ahead as specified for next command
                        fs.Position = startPosition + command.CommandSize;
                    }

                    if (commandsSignatureCommand == null)
                    {
                        return null;
                    }

                    // The command's file offset is absolute, so the position is set directly. The
                    // super-blob is parsed with reversal forced to true, independent of the
                    // header's BitsReversed.
                    fs.Position = commandsSignatureCommand.FileOffset;
                    var superBlob = MachSuperBlob.DeserializeFromStream(fs, true);
                    if (superBlob == null)
                    {
                        Logger.Warning("Error parsing super blob for file '" + fullFilePath + "'. Possible parsing logic flaw.");
                        return null;
                    }

                    byte[] signature = null;
                    for (var i = 0; i < superBlob.BlobIndexCount; i++)
                    {
                        // Blob offsets count from the super-blob's start, which is the signature's
                        // file offset; for example, 0x4000 plus a blob offset of 0x14 puts the
                        // blob's magic at 0x4014.
                        fs.Position = commandsSignatureCommand.FileOffset + superBlob.BlobIndices[i].BlobOffset;
                        if (!Deserialization.TryGetNextUInt(fs, true, out var magicValue))
                        {
                            Logger.Warning(
                                $"Error parsing blob #{i} for file '{fullFilePath}'. Possible parsing logic flaw."
                            );
                            return null;
                        }

                        // The loop does not stop at a match, so if several blobs carry this magic,
                        // the last one read is returned.
                        if (magicValue == 0xFADE0B01)
                        {
                            // The blob's length counts its eight-byte header, which has been read.
                            if (!Deserialization.TryGetNextUInt(fs, true, out var signatureSize))
                            {
                                Logger.Warning("Error parsing signature blob's size for file '" + fullFilePath + "'. Possible parsing logic flaw.");
                                return null;
                            }
                            // A length of 0x1208 leaves 0x1200 payload bytes. A length below 8
                            // wraps the unsigned value above int.MaxValue, which the next check
                            // rejects.
                            signatureSize -= 8;

                            if (signatureSize > int.MaxValue || signatureSize > fs.Length - fs.Position)
                            {
                                Logger.Warning("Error reading in full signature blob for file '" + fullFilePath + "'. Possible parsing logic flaw.");
                                return null;
                            }

                            signature = new byte[signatureSize];
                            // A single Read must deliver the whole payload; anything shorter gives
                            // null rather than a truncated signature.
                            if (fs.Read(signature, 0, (int) signatureSize) != signatureSize)
                            {
                                Logger.Warning("Error reading in full signature blob for file '" + fullFilePath + "'. Possible parsing logic flaw.");
                                return null;
                            }
                        }
                    }

                    // Null when no blob carried the signature magic.
                    return signature;
                }
            }
            catch (Exception ex)
            {
                Logger.Info("Unable to get embedded digital signature for file " + fullFilePath + ": " + ex.Message + ".");
            }

            return null;
        }

        /// <summary>
        /// Reads the property list embedded in the __info_plist section of the
        /// __TEXT segment of the specified executable.
        /// </summary>
        /// <param name="fullFilePath"></param>
        /// <param name="isExecutable"></param>
        public PropertyList GetEmbeddedPropertyListForExecutable(string fullFilePath, out bool isExecutable)
        {
            // Set to true once a Mach-O header parses, and it stays true even when no property
            // list is found.
            isExecutable = false;
            try
            {
                using (var fs = File.Open(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var header = MachHeader.GetHeaderFromFileStream(fs);
                    if (header == null)
                    {
                        Logger.Verbose("No Mach-O header for file '" + fullFilePath + "'.");
                        return null;
                    }

                    isExecutable = true;
                    for (var i = 0; i < header.NumberOfCommands; i++)
                    {
                        var startPosition = fs.Position;

                        var command = LoadCommand.GetLoadCommandFromFileStream(fs, header.BitsReversed);
                        if (command == null)
                        {
                            Logger.Verbose($"Unable to get LoadCommand from Mach-O file '{fullFilePath}' at position {startPosition}.");
                            return null;
                        }

                        // Only 64-bit segment commands are examined. Commands of other types, and
                        // zero-sized segment commands, are skipped by their size.
                        if (command.CommandType != MachLoadCommandType.LC_SEGMENT_64 || command.CommandSize == 0)
                        {
                            // skip to next command
                            fs.Position = startPosition + command.CommandSize;
                            continue;
                        }

                        var segment = SegmentCommand.GetSegmentCommandFromFileStream(fs, header.BitsReversed);
                        if (segment == null)
                        {
                            Logger.Verbose($"Unable to get SegmentCommand from Mach-O file '{fullFilePath}' at position {startPosition}.");
                            return null;
                        }

                        // Segment names come from fixed 16-byte fields with trailing NULs trimmed,
                        // so an ordinal Equals against "__TEXT" matches exactly.
                        if (!segment.SegmentName.Equals("__TEXT"))
                        {
                            // skip to next command
                            fs.Position = startPosition + command.CommandSize;
                            continue;
                        }

                        // Section headers follow the segment command back to back, and each read
                        // leaves the stream at the next header, so non-matching sections need no
                        // repositioning.
                        for (uint s = 0; s < segment.NumberOfSections; s++)
                        {
                            var section = Section.GetSectionForFileStream(fs, header.BitsReversed);
                            if (section == null)
                            {
                                Logger.Verbose($"Unable to get Section from Mach-O file '{fullFilePath}' at position {startPosition}.");
                                return null;
                            }

                            if (!section.SectionName.Equals("__info_plist"))
                            {
                                continue;
                            }

                            fs.Position = section.FileOffset;
                            // The section size is cast to uint, and TryReadBytes then bounds it
                            // against the bytes left in the file.
                            if (!Deserialization.TryGetUtf8String(fs, (uint) section.MemorySize, out var plistXmlString))
                            {
                                Logger.Warning("Unable to read full section plist xml.");
                                continue;
                            }

                            // The first __info_plist section found in a __TEXT segment is parsed
                            // and returned; later ones are not read.
                            return PropertyList.Parse(plistXmlString);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Info("Unable to get embedded property list for executable " + fullFilePath + ": " + ex.Message + ".");
            }

            // Reached when no __TEXT segment holds an __info_plist section, or after an exception
            // was logged.
            return null;
        }
    }
}
