using System;
using System.Runtime.InteropServices;
using Elderen.Parameters;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// This contract defines the method for serializing the client item to the XML that the agent consumes for a given client item contract
    /// </summary>
    [Guid("072fd7ac-55b4-4f91-957c-d29a6a4a25b1")]
    public interface IComClientItemContract
    {
        /// <summary>
        /// Returns the item in the XML form the agent consumes, as a string rather than a typed
        /// object.
        /// </summary>
        string GetLegacyClientXml();
    }
}
