using System;
using System.Collections.Immutable;

namespace Elderen.Agent.Configuration
{
    /// <summary>
    /// The shared configuration of the agent, as written by ConfigurationAgent.
    /// </summary>
    public interface IAgentConfiguration
    {
        IImmutableSet<Guid> AllowedClientItemSignatureAlgorithmIds { get; }

        Guid? EventSignatureAlgorithmId { get; }

        IImmutableList<Guid> InventoryHashAlgorithmIds { get; }
    }
}
