namespace Zendedex.Tms.FileInventory.MachO
{
    /// <summary>
    /// Defines a blob that is part of a Mach-O executable's super-blob.
    /// </summary>
    internal sealed class MachBlobIndex
    {
        /// <summary>
        /// Provides an integer value corresponding to a <see cref="MachBlobIndexType"/>
        /// designating what type of blob this is.
        /// </summary>
        public uint BlobType { get; set; }

        /// <summary>
        /// Provides the number of bytes from the super-blob to the blob itself.
        /// </summary>
        public uint BlobOffset { get; set; }
    }
}
