using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using Elderen.Data.Contracts.Wfp.Conditions;
using Elderen.Diagnostics;
using Elderen.EntLib;
using Elderen.Extensions;
using Unity;

namespace Elderen.Wfp.Providers
{
   public static class FilterConditionProviderManager
   {
      /// <summary>
      /// Failures are logged and swallowed, so the type still loads; lookups then fall through to
      /// the "not registered" branch and return null instead of throwing.
      /// </summary>
      static FilterConditionProviderManager()
      {
         try
         {
            InitialiseExports();
         }
         catch (Exception ex)
         {
            Logger.Exception(ex, System.Diagnostics.TraceEventType.Error, "Failed to initialise WFP Exports");
         }
      }

      #region - Init -

      private static void InitialiseExports()
      {
         var container = ServiceLocation.DefaultUnityContainer;
         var assembly = typeof(FilterConditionProviderManager).Assembly;

         var _catalog = new AssemblyCatalog(assembly);

         // loop through all types that have an ExportAttribute and register them with unity
         var exports = new List<Type>();
         exports.AddRange(assembly.GetTypes().Where(t => t.GetFirstCustomAttribute<ExportAttribute>(false) != null));

         foreach (var export in exports)
         {
            // A type with several Export attributes is registered once per attribute, under each
            // contract type and, when given, its contract name.
            foreach (var exportAttribute in export.GetCustomAttributes<ExportAttribute>(false))
            {
               if (string.IsNullOrEmpty(exportAttribute.ContractName))
               {
                  // Each registration is a singleton, so every caller gets the same provider
                  // instance and providers must not hold per-call state.
                  container.RegisterType(exportAttribute.ContractType, export, new SafeSingletonLifetimeManager());
               }
               else
               {
                  // Named registrations are separate from the default one, so the unnamed
                  // IsRegistered and Resolve calls below do not see them.
                  container.RegisterType(exportAttribute.ContractType, export, exportAttribute.ContractName,
                                         new SafeSingletonLifetimeManager());
               }
            }
         }

      }

      #endregion - Init -

      /// <summary>
      /// Gets the appropriate Filter Condition Provider for the given Network Filter Condition
      /// </summary>
      /// <param name="networkFilterCondition">Network filter condition.</param>
      /// <returns></returns>
      public static IFilterConditionProvider GetFilterConditionProvider(NetworkFilterCondition networkFilterCondition)
      {
         // Get the Type of the passed in NetworkFilterCondition
         Type type = networkFilterCondition.GetType();

         // Create the generic type for a IFilterConditionProvider using the passed in NetworkFilterCondition
         Type providerInterface = typeof(IFilterConditionProvider<>).MakeGenericType(new Type[] { type });

         // Check that the created type is registered
         IUnityContainer container = Elderen.ServiceLocation.DefaultUnityContainer;
         // The lookup key is the closed generic built from the runtime type of the rule, so a
         // provider registered only for a base rule type is not found for a derived one.
         if (!container.IsRegistered(providerInterface))
         {
            Logger.Warning(string.Format("No IFilterConditionProvider for type {0}", type.Name));
            return null;
         }

         // Get the appropriate implementation of IFilterConditionProvider<T> from the Unity container
         try
         {
            // Resolve errors, such as a failing constructor, propagate to the caller unchanged.
            return (IFilterConditionProvider)container.Resolve(providerInterface);
         }
         catch (Exception)
         {
            throw;
         }
      }

      /// <summary>
      /// Tries to build a Filter Condition for the specified Network Filter Condition. Only works for certain 
      /// conditions for the given network layer. The filter condition provider is used finding the appropriate 
      /// Filter Condition implementation which is stored on Elderen.WFP.Conditions 
      /// </summary>
      /// <param name="layerId">The layer.</param>
      /// <param name="networkFilterCondition">The network filter condition.</param>
      /// <param name="filterCondition">The filter condition.</param>
      /// <returns></returns>
      public static bool TryBuildFilterCondition(Guid layerId, NetworkFilterCondition networkFilterCondition, out FilterCondition filterCondition)
      {
         // The out value is set first so it is null on every false return.
         filterCondition = null;

         IFilterConditionProvider filterConditionProvider = GetFilterConditionProvider(networkFilterCondition);

         // A rule type with no provider gives false, not an exception; the warning has already
         // been logged.
         if (filterConditionProvider == null) return false;

         // Check whether the network filter condition is applicable for this layer
         if (!filterConditionProvider.IsApplicableForLayer(layerId, networkFilterCondition)) return false;

         // Use the found filter condition provider to build the condition!
         filterCondition = filterConditionProvider.BuildFilterCondition(networkFilterCondition);

         // A provider may return null to decline, which is reported as false.
         return (filterCondition != null); // true if succeded
      }
   }
}
