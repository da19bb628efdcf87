using System;
using Elderen.Data.Contracts.Wfp.Conditions;

namespace Elderen.Wfp.Providers
{
    /// <summary>
    /// Builds the engine's <see cref="FilterCondition"/> for a policy's <see cref="NetworkFilterCondition"/>.
    /// </summary>
    public interface IFilterConditionProvider
    {
        /// <summary>
        /// Whether the condition can be expressed at the given layer.
        /// </summary>
        bool IsApplicableForLayer(Guid layerId, NetworkFilterCondition networkFilterCondition);

        /// <summary>
        /// The filter condition, or null to decline.
        /// </summary>
        FilterCondition BuildFilterCondition(NetworkFilterCondition networkFilterCondition);
    }
}
