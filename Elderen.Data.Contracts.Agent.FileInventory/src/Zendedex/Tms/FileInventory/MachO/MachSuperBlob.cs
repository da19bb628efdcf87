using System.IO;

namespace Zendedex.Tms.FileInventory.MachO
{
    /// <summary>
    /// A super-blob contains any number of blobs (<see cref="MachBlobIndex"/>), the
    /// list of which exists directly following this super-blob. For an executable
    /// signature block, these blobs contain attributes in one or more of the
    /// <see cref="MachBlobIndexType"/> values.
    /// </summary>
    /// <remarks>
    /// All multi-byte integers are in big-endian format.
    /// </remarks>
    internal sealed class MachSuperBlob
    {
        private const int BlobIndexByteCount = 8;
        public uint Magic { get; set; }
        public uint SuperBlobLength { get; set; }
        public uint BlobIndexCount { get; set; }
        public MachBlobIndex[] BlobIndices { get; private set; }

        /// <summary>
        /// Reads the 12-byte header and the index table of a code-signature super-blob. Failed
        /// header reads are not checked and leave fields at 0.
        /// </summary>
        public static MachSuperBlob DeserializeFromStream(FileStream fs, bool reverseBits)
        {
            Deserialization.TryGetNextUInt(fs, reverseBits, out var magic);
            Deserialization.TryGetNextUInt(fs, reverseBits, out var superBlobLength);
            Deserialization.TryGetNextUInt(fs, reverseBits, out var blobIndexCount);

            // Each index entry is eight bytes, so the count is capped at what the rest of the file
            // could hold; e.g. 80 bytes left allows at most 10 entries. This keeps a corrupt count
            // from driving a huge allocation.
            if (blobIndexCount > (fs.Length - fs.Position) / BlobIndexByteCount)
            {
                return null;
            }

            var blobIndices = new MachBlobIndex[(int) blobIndexCount];
            for (var i = 0; i < blobIndexCount; i++)
            {
                Deserialization.TryGetNextUInt(fs, reverseBits, out var blobType);
                Deserialization.TryGetNextUInt(fs, reverseBits, out var blobOffset);
                blobIndices[i] = new MachBlobIndex
                {
                    BlobType = blobType,
                    BlobOffset = blobOffset
                };
            }

            return new MachSuperBlob
            {
                Magic = magic,
                SuperBlobLength = superBlobLength,
                BlobIndexCount = blobIndexCount,
                BlobIndices = blobIndices
            };
        }
    }
}
