using System;
using System.Linq;
using System.Collections.Immutable;
using System.ComponentModel.Composition;

namespace Elderen.Agent.Configuration
{
    /// <summary>
    /// Provides access to the shared configuration used by the Elderen agent and endpoint.
    /// </summary>
    [Export(typeof(IAgentConfiguration))]
    public sealed class AgentConfiguration : IAgentConfiguration
    {
        public const string AllowedClientItemSignatureAlgorithmIdsName = "allowedClientItemSignatureAlgorithmIds";
        public const string EventSignatureAlgorithmIdName = "eventSignatureAlgorithmId";
        public const string InventoryHashAlgorithmIdsName = "inventoryHashAlgorithmIds";

        private readonly IAgentConfigurationStorage _storage;

        /// <summary>
        /// Ids of signature algorithms that the agent can verify on client items.
        /// </summary>
        public IImmutableSet<Guid> AllowedClientItemSignatureAlgorithmIds
        {
            // Each read goes back to storage, so values written by ConfigurationAgent show without
            // caching.
            get
            {
                // An absent value gives an empty set, never null, and duplicate ids collapse.
                return (_storage.GetGuidValues(AllowedClientItemSignatureAlgorithmIdsName) ?? Enumerable.Empty<Guid>()).ToImmutableHashSet();
            }
        }

        /// <summary>
        /// Id of signature algorithm used to sign agent events.
        /// </summary>
        public Guid? EventSignatureAlgorithmId
        {
            get
            {
                // Null when the value is absent, unparsable, or the empty string written for a
                // null id.
                return _storage.GetGuidValue(EventSignatureAlgorithmIdName);
            }
        }

        /// <summary>
        /// Ids of inventory hash algorithms that the agent will use when calculating the inventory hash.
        /// </summary>
        public IImmutableList<Guid> InventoryHashAlgorithmIds
        {
            get
            {
                // A list, not a set, so the stored order and any duplicates are kept.
                return (_storage.GetGuidValues(InventoryHashAlgorithmIdsName) ?? Enumerable.Empty<Guid>()).ToImmutableList();
            }
        }

        public AgentConfiguration(IAgentConfigurationStorage storage)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }
    }
}
