using System;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Agent
{
    /// <summary>
    /// A policy client item that applies to this agent; also returned by ILocalControl.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/")]
    public class ApplicablePolicy
    {
        [DataMember]
        public Guid PolicyId { get; set; }

        [DataMember]
        public ClientItem ClientItem { get; set; }
    }
}
