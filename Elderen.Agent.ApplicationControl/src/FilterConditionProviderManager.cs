using Elderen.Data.Contracts.Wfp.Conditions;
using Elderen.Diagnostics;
using Elderen.Wfp;
using static Elderen.Wfp.Layers;
using Elderen.Wfp.Providers;
using System;

namespace Elderen.Agent.ApplicationControl
{
    /// <summary>
    /// Provides an <see cref="IFilterConditionProvider"/> for a specified type of <see cref="NetworkFilterCondition"/>.
    /// </summary>
    public static class FilterConditionProviderManager
    {
        /// <summary>
        /// Try to get a <see cref="IFilterConditionProvider"/> for the specified NetworkFilterCondition.
        /// </summary>
        /// <param name="networkFilterCondition"></param>
        /// <returns></returns>
        public static IFilterConditionProvider GetFilterConditionProvider(NetworkFilterCondition networkFilterCondition)
        {
            // The runtime type is used, not the declared one, so each derived condition needs its
            // own registration.
            var networkFilterConditionType = networkFilterCondition.GetType();

            //this will throw if the type is unknown/there isn't a provider setup
            var filterConditionProviderType = typeof(IFilterConditionProvider<>).MakeGenericType(networkFilterConditionType);

            if(!AgentResolver.Current.GetServiceProvider().IsRegisteredSafe(filterConditionProviderType))
            {
                Logger.Warning($"No IFilterConditionProvider for type {networkFilterConditionType.Name}");
                return null;
            }

            try
            {
                return (IFilterConditionProvider)((Zendedex.Resolution.ServiceProviderResolver)AgentResolver.Current).Resolve2(filterConditionProviderType);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Build the <see cref="FilterCondition"/> for the given <see cref="NetworkFilterCondition"/> with support for all layers and conditons.
        /// </summary>
        /// <param name="networkFilterCondition"></param>
        /// <param name="filterCondition"></param>
        public static bool TryBuildFilterCondition(Guid layerId, NetworkFilterCondition networkFilterCondition, out FilterCondition filterCondition)
        {
            filterCondition = null;
            // Returns false when there is no provider, when the provider rejects this layer, or
            // when the build returns null. filterCondition is null in every one of those cases.
            var filterConditionProvider = GetFilterConditionProvider(networkFilterCondition);

            if(filterConditionProvider == null)
            {
                return false;
            }

            //There is not currently a way to rollback a built condition
            //so this is opt in.
            if (!filterConditionProvider.IsApplicableForLayer(layerId, networkFilterCondition))
            {
                return false;
            }

            filterCondition = filterConditionProvider.BuildFilterCondition(networkFilterCondition);
            return filterCondition != null;
        }
    }
}
