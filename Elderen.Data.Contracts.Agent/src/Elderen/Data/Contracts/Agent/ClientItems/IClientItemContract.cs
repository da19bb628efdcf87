using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// All derivates of IClientItemContract must be marked as the appropriate MS crap.  The client will deserialize any item types it knows how to
    /// serialize, otherwise they are ignored @ filtering.
    /// </summary>
    [Guid("541b27c5-2fc6-4628-af00-056a58a63532")]
    public interface IClientItemContract : Elderen.Security.Cryptography.XmlSigning.ISignableContract
    {
        /// <summary>
        /// ClientItem.InnerContract casts the deserialized XML root to this interface; a root type
        /// that does not implement it comes back as null.
        /// </summary>
        Guid ItemId { get; set; }
        string Name { get; set; }
    }
}
