using System;

namespace Elderen.Data.Contracts.Agent
{
    /// <summary>
    /// Marker Interface: A agent event is a type of event that goes from agent to server directly.  
    /// It byepasses the event broker and does O(1) processing.  It is intended to be simple and subject to 100% filtering @ the client.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3b18f699-f512-4bb7-b6a4-770e3d87372c")]
    public interface IAgentEvent : Elderen.Security.Cryptography.XmlSigning.ISignableContract
    {

        /// <summary>
        /// THIS AGENT EVENT SHOULD BE 100% RESPONSIBLE FOR HANDLING FILTERING AND CONSIDERATION AT THE CLIENT SIDE.
        /// The server will not properly consider a failure and will use attribute stamping for racking and stacking.
        /// This is a "light" adaptation of filters and pipelines that only makes reference to property setup.
        /// </summary>
        Guid AgentId { get; }
    }
}
