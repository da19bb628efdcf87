/*
 * Turns a group policy definition and its stored settings into registry actions, and registers
 * this assembly's MEF exports in the agent's dependency-injection container. EvaluateSettings
 * looks up IElementHandler<T> implementations through AgentResolver.Current, and those handlers
 * are registered by EnsureInitialised. EvaluateGroupPolicySettings first groups flat "Policy" and
 * "Policy:ElementId" settings into one PolicySettings per policy. EvaluateSettings then opens or
 * creates each policy's HKLM key and emits an enabled or disabled marker. For enabled policies it
 * also passes each element to its typed handler. Keys are created during evaluation, while value
 * writes and deletes are returned as IGroupPolicyAction objects.
 */
using Elderen.Agent.GroupPolicy.Handlers;
using Elderen.Core;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Diagnostics;
using Elderen.Extensions;
using Elderen.Parameters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;

namespace Elderen.Agent.GroupPolicy
{
    public class GroupPolicyAgent : ElderenAgentBase
    {
        /// <summary>
        /// Builds the host and the resolver while AgentResolver.IsInitialized is false. A resolver
        /// built before this assembly loaded (TaskExecutor, AgentUtil, the cmdlet host) is rebuilt
        /// from a copy of its registrations with this assembly's added. Failures are logged and not
        /// thrown, so the resolver may still be uninitialised afterwards.
        /// </summary>
        public static void EnsureInitialised()
        {
            try
            {
                if (!AgentResolver.IsInitialized)
                {
                    var builder = AgentEnvironment.Initialize();
                    RegisterDataContracts(builder.Services);
                    var svc = builder.Build().Services;
                    AgentResolver.Initialize(svc, builder.Services);
                    return;
                }
                var services = AgentResolver.Current.GetNewServiceCollection();
                // The copied collection is extended only when none of its service types is
                // declared in this assembly. That is taken as a sign the contracts are not yet
                // present, so a repeated call does not register them twice.
                if (services != null && !services.Any(d => d.ServiceType.Assembly == typeof(GroupPolicyAgent).Assembly))
                {
                    RegisterDataContracts(services);
                    AgentResolver.Initialize(services.BuildServiceProvider(), services);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to get Group Policy Agent contracts");
            }
        }

        /// <summary>
        /// Adds this assembly's MEF catalog, an export provider over it, and one registration per
        /// Export attribute on its types. An exception stops registration and is logged, and
        /// whatever was added before it stays in the collection.
        /// </summary>
        private static void RegisterDataContracts(IServiceCollection serviceCollection)
        {
            try
            {
                var agAssembly = typeof(GroupPolicyAgent).Assembly;
                var assCatalog = new AssemblyCatalog(agAssembly);
                // The same catalog is registered under two keys and two service types, so a lookup
                // for either AssemblyCatalog or its ComposablePartCatalog base finds it.
                serviceCollection.AddKeyedSingleton("GroupPolicyAssemblyCatalog", assCatalog);
                serviceCollection.AddKeyedSingleton("GroupPolicyCatalog", (System.ComponentModel.Composition.Primitives.ComposablePartCatalog)assCatalog);
                var exportProvider = new CatalogExportProvider(assCatalog);
                serviceCollection.AddKeyedSingleton<ExportProvider>("GroupPolicyExport", exportProvider);

                using (var ctx = Diagnostics.OperationContext.CreateContext("Initialize Exports"))
                {
                    var typesWithExports = new List<Type>();
                    typesWithExports.AddRange(agAssembly.GetTypes().Where(HasExport));

                    foreach (var type in typesWithExports)
                    {
                        // A type may carry several Export attributes and each becomes its own
                        // registration. Attributes inherited from base classes are not read.
                        foreach (var exportAttr in type.GetCustomAttributes<System.ComponentModel.Composition.ExportAttribute>(false))
                        {
                            if (string.IsNullOrEmpty(exportAttr.ContractName))
                            {
                                // An unnamed export becomes an unkeyed transient. For example,
                                // BooleanElementHandler registers as
                                // IElementHandler<BooleanElement>, which EvaluateSettings later
                                // resolves with GetService.
                                serviceCollection.AddTransient(exportAttr.ContractType, type);
                            }
                            else
                            {
                                // A named export is keyed by its contract name, so only a keyed
                                // lookup with that exact name finds it.
                                serviceCollection.AddKeyedTransient(exportAttr.ContractType, exportAttr.ContractName, type);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to get Group Policy Agent contracts");
            }
        }

        /// <summary>
        /// Whether the type itself carries an Export attribute; a type whose attributes do not load
        /// in this runtime (e.g. the WMI provider's, where System.Management.Instrumentation is
        /// missing) is no export.
        /// </summary>
        private static bool HasExport(Type type)
        {
            try
            {
                return type.GetFirstCustomAttribute<System.ComponentModel.Composition.ExportAttribute>(false) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        protected override void OnRun()
        {
            base.OnRun();
        }

        /// <summary>
        /// Returns all policies' actions joined together. A policy with no matching definition, or
        /// with a User-class definition, contributes nothing. A policy whose enabled state was
        /// never set makes EvaluateSettings throw, and that exception propagates out of this
        /// method.
        /// </summary>
        public static IList<IGroupPolicyAction> EvaluateGroupPolicySettings(GroupPolicyDefinitionContract defn, GroupPolicySettingsContract settings)
        {
            var allPolicySettings = new Dictionary<string, PolicySettings>();
            foreach (var setting in settings.Settings)
            {
                // Only the first two parts of the split are used, so "Foo:Size:X" is filed under
                // element Size. For example, settings "Foo"=true and "Foo:Size"=5 produce one
                // PolicySettings named Foo with Enabled true and Settings["Size"]=5.
                var settingKeyComponents = setting.Name.Split(':');
                PolicySettings ps = null;
                if (settingKeyComponents.Length > 1)
                {
                    // The entry may already exist from an earlier setting of the same policy in
                    // either form, so the order of settings.Settings does not affect grouping.
                    if (!allPolicySettings.ContainsKey(settingKeyComponents[0]))
                    {
                        ps = new PolicySettings()
                        {
                            Name = settingKeyComponents[0],
                            PolicyDefinition = defn.PolicyDefinitions.Policies.FirstOrDefault(p => p.Name == settingKeyComponents[0])
                        };
                        allPolicySettings[settingKeyComponents[0]] = ps;
                    }
                    else
                    {
                        ps = allPolicySettings[settingKeyComponents[0]];
                    }
                    // A GroupPolicyValue wrapper is unwrapped here, so element handlers receive
                    // the raw value.
                    ps.Settings[settingKeyComponents[1]] = new Parameters.ParameterValue(settingKeyComponents[1], setting.Value is Data.Contracts.GroupPolicy.GroupPolicyValue ? ((Data.Contracts.GroupPolicy.GroupPolicyValue)setting.Value).Value : setting.Value);
                }
                else // Could be the enabled/disabled setting for the policy itself
                {
                    if (!allPolicySettings.ContainsKey(settingKeyComponents[0]))
                    {
                        ps = new PolicySettings()
                        {
                            Name = settingKeyComponents[0],
                            PolicyDefinition = defn.PolicyDefinitions.Policies.FirstOrDefault(p => p.Name == setting.Name),
                        };
                        allPolicySettings[settingKeyComponents[0]] = ps;
                    }
                    else
                    {
                        ps = allPolicySettings[setting.Name];
                    }
                    // A bool is used as it is. A null value leaves Enabled as it was, which is
                    // still null if no other bare setting set it.
                    if (setting.Value is bool)
                    {
                        ps.Enabled = (bool)setting.Value;
                    }
                    else if (setting.Value != null)
                    {
                        //Here we need to compare against the 'default' enabled value, which won't be 'true', but could be, for example a string "1" for the presence of a specific key
                        var defaultEqualityValue = ps.PolicyDefinition?.EnabledValue?.Value;
                        // A non-bool value enables the policy only when it has the same runtime
                        // type as the definition's EnabledValue.Value and equals it. With an
                        // EnabledValue of string "1", "1" enables and "0" disables. An int 1 fails
                        // the type check, and so does any value when EnabledValue is absent; both
                        // are logged and disable the policy.
                        if (defaultEqualityValue != null && setting.Value.GetType() == defaultEqualityValue.GetType())
                        {
                            if (defaultEqualityValue.Equals(setting.Value))
                            {
                                ps.Enabled = true;
                            }
                            else
                            {
                                ps.Enabled = false;
                            }
                        }
                        else
                        {
                            Logger.Warning("Hit an expected enabled value for {0} ({1}) - Presuming disabled", ps.Name, defn.ItemId);
                            ps.Enabled = false;
                        }
                    }
                }
            }
            var allActions = new List<IGroupPolicyAction>();
            // Each grouped policy is evaluated on its own, and null or empty results are skipped.
            foreach (var ps in allPolicySettings.Values)
            {
                var actions = EvaluateSettings(settings, ps);
                if (actions != null && actions.Count > 0)
                {
                    allActions.AddRange(actions);
                }
            }
            return allActions;
        }

        /// <summary>
        /// Returns null for a missing or User-class definition. For a policy enabled or disabled,
        /// it returns the gathered actions. It throws InvalidOperationException when Enabled was
        /// never set.
        /// </summary>
        private static IList<IGroupPolicyAction> EvaluateSettings(GroupPolicySettingsContract groupPolicySettings, PolicySettings policySettings)
        {
            var actions = new List<IGroupPolicyAction>();
            if (policySettings.PolicyDefinition == null)
            {
                Logger.Warning("Unable to find policyDefinition for {0} in GroupPolicySettings {1}", policySettings.Name, groupPolicySettings.ItemId);
                return null;
            }
            if (policySettings.PolicyDefinition.Class == PolicyClass.User)
            {
                Logger.Warning("User policy settings not supported for policyDefinition for {0} in GroupPolicySettings {1}", policySettings.Name, groupPolicySettings.ItemId);
                return null;
            }
            // When the policy is enabled, any failure in this block is logged as an error, and the
            // actions gathered up to that point are still returned.
            if (policySettings.Enabled.HasValue && policySettings.Enabled.Value)
            {
                try
                {
                    // The key is opened writable, or created if absent. This creation happens
                    // immediately and is not returned as an action.
                    var policyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(policySettings.PolicyDefinition.Key, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (policyKey == null)
                    {
                        policyKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(policySettings.PolicyDefinition.Key, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    }

                    // The enabled marker comes from EnabledValue, else EnabledList, else a DWORD 1
                    // under ValueName. When none of these exist and ValueName is empty, no marker
                    // is produced.
                    if (policySettings.PolicyDefinition.EnabledValue != null)
                    {
                        var actn = policySettings.PolicyDefinition.EnabledValue.ApplyToRegistry(policyKey, null, policySettings.PolicyDefinition.ValueName);
                        if (actn != null && actn.Count > 0)
                        {
                            actions.AddRange(actn);
                        }
                    }
                    else if (policySettings.PolicyDefinition.EnabledList != null)
                    {
                        var actn = policySettings.PolicyDefinition.EnabledList.ApplyToRegistry(policyKey);
                        if (actn != null && actn.Count > 0)
                        {
                            actions.AddRange(actn);
                        }
                    }
                    else if (!string.IsNullOrEmpty(policySettings.PolicyDefinition.ValueName))
                    {
                        // Because isSoft is null, this DWORD is never skipped for an existing
                        // value.
                        actions.Add(ElementHandlerHelper.ApplyValue(policyKey, null, policySettings.PolicyDefinition.ValueName, Microsoft.Win32.RegistryValueKind.DWord, 1, null));
                    }

                    if (policySettings.PolicyDefinition.Elements != null && policySettings.PolicyDefinition.Elements.Count > 0)
                    {
                        var sp = AgentResolver.Current.GetServiceProvider();
                        foreach (var element in policySettings.PolicyDefinition.Elements)
                        {
                            // The handler type is closed over the element's runtime type. For
                            // example, a DecimalElement looks up IElementHandler<DecimalElement>,
                            // which DecimalElementHandler provides through its Export
                            // registration.
                            var elementHandlerType = typeof(IElementHandler<>).MakeGenericType(element.GetType());

                            // The value is the one EvaluateGroupPolicySettings stored under the
                            // element's Id. When the lookup gives null, the handler receives null.
                            var v = policySettings.Settings[element.Id];

                            // When no handler is registered, GetService gives null and the call
                            // below throws. The per-element catch then logs that failure as a
                            // warning.
                            if (!ServiceLocation.IsRegisteredSafe(sp, elementHandlerType))
                            {
                                Logger.Warning("No IElementHandler for type {0}", element.GetType().Name);
                            }
                            // Each element has its own try, so one failing element neither stops
                            // the others nor discards actions already gathered.
                            try
                            {
                                var actn = ((IElementHandler)sp.GetService(elementHandlerType)).ProcessElement(element, policySettings.PolicyDefinition, policyKey, v == null ? null : v.Value);
                                if (actn != null && actn.Count > 0)
                                {
                                    actions.AddRange(actn);
                                }
                            }
                            catch (Exception intEx)
                            {
                                Logger.Exception(intEx, System.Diagnostics.TraceEventType.Warning, "Failed to apply element {0} for {1} ({2})", element.GetType().Name, policySettings.Name, groupPolicySettings.ItemId);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, System.Diagnostics.TraceEventType.Error, "Failed to apply enabled policy {0} ({1})", policySettings.Name, groupPolicySettings.ItemId);
                }
            }
            else if (policySettings.Enabled.HasValue)
            {
                // When the policy is disabled, its key is opened or else created, as when enabled.
                // The marker comes from DisabledValue, else DisabledList, else a DWORD 0, and
                // elements are not processed.
                var policyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(policySettings.PolicyDefinition.Key, RegistryKeyPermissionCheck.ReadWriteSubTree);
                // This branch has no try, so an exception while opening, creating or applying
                // propagates out of EvaluateGroupPolicySettings.
                if (policyKey == null)
                {
                    policyKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(policySettings.PolicyDefinition.Key, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }

                if (policySettings.PolicyDefinition.DisabledValue != null)
                {
                    var actn = policySettings.PolicyDefinition.DisabledValue.ApplyToRegistry(policyKey, null, policySettings.PolicyDefinition.ValueName);
                    if (actn != null && actn.Count > 0)
                    {
                        actions.AddRange(actn);
                    }
                }
                else if (policySettings.PolicyDefinition.DisabledList != null)
                {
                    var actn = policySettings.PolicyDefinition.DisabledList.ApplyToRegistry(policyKey);
                    if (actn != null && actn.Count > 0)
                    {
                        actions.AddRange(actn);
                    }
                }
                else if (!string.IsNullOrEmpty(policySettings.PolicyDefinition.ValueName))
                {
                    actions.Add(ElementHandlerHelper.ApplyValue(policyKey, null, policySettings.PolicyDefinition.ValueName, Microsoft.Win32.RegistryValueKind.DWord, 0, null));
                }
            }
            else
            {
                // Reached when a policy had no bare setting, or only null ones. An example is a
                // policy with only "Foo:Size" entries.
                throw new InvalidOperationException(string.Format("User policy settings enabled not defined for policyDefinition for {0} in GroupPolicySettings {1}", policySettings.Name, groupPolicySettings.ItemId));
            }
            return actions;
        }

        /// <summary>
        /// Per-policy accumulator filled by EvaluateGroupPolicySettings. Name is the part before
        /// ':', and Settings holds element values keyed by element id. Enabled stays null until a
        /// bare policy setting sets it.
        /// </summary>
        private class PolicySettings
        {
            public PolicySettings()
            {
                Settings = new ParameterValueCollection();
            }

            public string Name { get; set; }

            public bool? Enabled { get; set; }

            public PolicyDefinition PolicyDefinition { get; set; }

            public ParameterValueCollection Settings { get; private set; }
        }
    }
}
