/*
 * Runs the application control agent. OnRun opens the local IPC channel, then loops until
 * cancellation; at the event interval set by the active configuration policy it has
 * DatabaseEventProcessor process stored events. When applicable policies change, ProcessPolicies
 * does the following in order: sorts them into rule, configuration and network filter contracts;
 * registers interest in the client items they reference and refreshes them; writes or clears the
 * configuration provider registry value; applies the configuration policy with the lowest Priority
 * value to run-as-admin setup and every IConfigurator; rebuilds the WFP filters; and keeps only
 * policies whose referenced items load. Policy changes and client item changes both then set a
 * named global event. The loop and the handlers share the _configuration field, and _cim throws
 * until OnRun has assigned it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Elderen.Agent.ApplicationControl.Configurators;
using Elderen.Agent.ApplicationControl.Interop;
using Elderen.Agent.ApplicationControl.Services;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ApplicationControl.Policies;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Data.Contracts.Wfp.Conditions;
using Elderen.Diagnostics;
using Elderen.Extensions;
using Elderen.Wfp;
using Microsoft.Extensions.Hosting;
using Microsoft.Win32;
using TransactionFlags = Elderen.Wfp.TransactionFlags;

namespace Elderen.Agent.ApplicationControl
{
    /// <summary>
    /// Elderen Application Control Agent
    /// </summary>
    public class ApplicationControlAgent : ElderenAgentBase
    {
        /// <summary>
        /// Replaced as a whole by ProcessPolicies; the OnRun loop reads ConfigPolicy.IntervalEvents
        /// from it on each wakeup, and _cim reaches the client items manager through it.
        /// </summary>
        private ApplicationControlConfiguration _configuration;
        /// <summary>
        /// Local time of the next event processing run; DateTime.MaxValue when the interval is zero
        /// or negative, which leaves the loop cycling on its five-minute fallback wait.
        /// </summary>
        private DateTime _nextSendEvents;

        /// <summary>
        /// Holds the policies that passed PoliciesWithValidActionsAndFilters on the last policy
        /// change; UpdateDisplayXamlActions collects action ids from this list.
        /// </summary>
        List<ApplicationControlPolicyContract> _currentApplicablePolicies = new List<ApplicationControlPolicyContract>();

        /// <summary>
        /// Returned by GetConfigurationProviderId whenever the registry value is missing,
        /// unreadable or not a GUID.
        /// </summary>
        private static readonly Guid DefaultConfigProviderId = new Guid("DDF451F3-2A8F-4F0D-BE21-F57D1B1B274B");

        /// <summary>
        /// Default extension-to-verb map handed to IRequestRunAsAdminSetup when the config policy
        /// lists no supported extensions; lookups ignore case, so ".LNK" finds the ".lnk" entry.
        /// </summary>
        private static readonly Dictionary<string, string> _requestRunAsAdminExtensionsAndVerb =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                // lnk need to be open in order to be run as admin
                { ".lnk", "Open" },
                // if .ps1 are not added its 'Open' then its OPEN WITH
                { ".ps1", "0" },
                { ".js", "Open" },
                { ".jse", "Open" },
                { ".vbs", "Open" },
                { ".vbe", "Open" },
                { ".wsf", "Open" },
                { ".wsh", "Open" },
                { ".bat", "Open" },
                { ".cmd", "Open" },
                { ".msi", "Open" },
                { ".msu", "Open" },
                { ".msc", "Open" }
            };

        /// <summary>
        /// Throws until a configuration exists, which is why OnRun creates _configuration before
        /// subscribing handlers that go through this property.
        /// </summary>
        private IClientItemsManager _cim
        {
            get
            {
                if (_configuration == null)
                    throw new NullReferenceException("Application Control Configuration _configuration not set in Agent");
                return _configuration.CIM;
            }
        }

        /// <summary>
        /// Every filter built here carries both keys, and ProcessNetworkFilters enumerates existing
        /// filters by the provider key to find the ones to remove.
        /// </summary>
        public static readonly Guid ElderenProvider = new Guid("1e07a52d-bcd1-482c-9aa0-7d1636a11a4e");
        public static readonly Guid ElderenApplicationControlSublayer = new Guid("c61aed3f-0e32-45b9-ae68-3250d1e7f9d1");


        /// <summary>
        /// Key under HKLM that holds the configuration provider value, which ProcessPolicies sets
        /// or clears.
        /// </summary>
        private const String AmsPolicyKey = @"SOFTWARE\Policies\Elderen\ApplicationControl";
        private const String ConfigProvider = "ConfigurationProvider";
        private const String ConfigProviderIdString = "{6afc0c96-20f1-4d30-8a1e-80a2ac130855}";

        private const String UserNotificationEvent = @"Global\AtrsASUserMessage";
        private const String DefaultConfigProvider = "DDF451F3-2A8F-4F0D-BE21-F57D1B1B274B";
        /// <summary>
        /// Opens the policy key, creating it first when it does not exist, then reopens it so the
        /// returned handle has the requested writable access.
        /// </summary>
        internal static RegistryKey GetAcsPolicyKey(bool writable = false)
        {
            var rk = Registry.LocalMachine.OpenSubKey(AmsPolicyKey, writable);
            if (rk != null)
                return rk;
            Registry.LocalMachine.CreateSubKey(AmsPolicyKey);
            rk = Registry.LocalMachine.OpenSubKey(AmsPolicyKey, writable);
            return rk;
        }
        /// <summary>
        /// Deleting with false as the second argument does not throw when the value is absent, so
        /// clearing an already cleared provider is harmless.
        /// </summary>
        internal static void ClearConfigurationProvider()
        {
            var rk = GetAcsPolicyKey(true);
            rk.DeleteValue(ConfigProvider, false);
        }
        /// <summary>
        /// Writes the provider id string; ProcessPolicies calls this when at least one rule or
        /// config policy applies.
        /// </summary>
        internal static void SetAmsConfigurationProvider()
        {
            var rk = GetAcsPolicyKey(true);
            rk.SetValue(ConfigProvider, ConfigProviderIdString);
        }
        /// <summary>
        /// Any exception, a missing value, or text that does not parse as a GUID yields
        /// DefaultConfigProviderId, so callers always receive a GUID.
        /// </summary>
        internal static Guid GetConfigurationProviderId()
        {
            try
            {
                var rk = GetAcsPolicyKey();
                // The as cast gives null for a non-string value such as a DWORD, which also falls
                // through to the default.
                var value = rk.GetValue(ConfigProvider) as string;
                if (value != null && Guid.TryParse(value.ToString(), out var guid))
                {
                    return guid;
                }
            }
            catch { }
            return DefaultConfigProviderId;
        }


        /// <summary>
        /// Builds the agent environment and service container only when AgentResolver is not yet
        /// initialized, so repeat calls reuse the existing container; failures are logged rather
        /// than thrown.
        /// </summary>
        public static void EnsureInitialised()
        {
            try
            {
                if (!AgentResolver.IsInitialized)
                {
                    var builder = AgentEnvironment.Initialize();
                    AgentResolver.Initialize(builder.Build().Services, builder.Services);
                }
                CheckDataContracts();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to get Application Control Agent contracts");
            }
        }

        private static void CheckDataContracts()
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to get Application Control Agent contracts");
            }
        }

        protected override void OnRun()
        {
            try
            {
                Logger.Trace("ApplicationControlAgent:OnRun()");
                EnsureInitialised();

                // Must come before the subscriptions below, because _cim reads the client items
                // manager from this configuration and throws while it is null.
                _configuration = new ApplicationControlConfiguration();

                // usefull to remove the number of call to update the client items
                _cim.ClientItemsChanged += Controller_ClientItemsChanged;

                Controller.ApplicablePoliciesChanged += Controller_ApplicablePoliciesChanged;

                // With an interval of 15, for example, the first run is scheduled 15 minutes from
                // now; zero or less disables periodic processing.
                if (_configuration.ConfigPolicy.IntervalEvents > 0)
                {
                    _nextSendEvents = DateTime.Now + new TimeSpan(0, _configuration.ConfigPolicy.IntervalEvents, 0);
                }
                else
                {
                    _nextSendEvents = DateTime.MaxValue;
                }

                // The registration below tears the channel down as soon as cancellation is
                // signalled, even while the loop is still blocked in a wait.
                LocalAcsControlFactory.CreateACSIPC();

                CancellationToken.Register(() => {
                    LocalAcsControlFactory.DestroyACSIPC();
                });

                while (!CancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        var timeout = _nextSendEvents - DateTime.Now;

                        // A timespan that is zero or negative, or longer than WaitOne takes (DateTime.MaxValue
                        // among them), is handled by a 5-minute fallback wait so the loop keeps checking. A
                        // positive timeout is waited on directly.
                        if (timeout.Ticks > 0 && timeout.TotalMilliseconds <= int.MaxValue)
                        {
                            // Waiting on the token's handle rather than sleeping lets cancellation
                            // end the wait immediately.
                            CancellationToken.WaitHandle.WaitOne(timeout);
                        }
                        else
                        {
                            CancellationToken.WaitHandle.WaitOne(TimeSpan.FromMinutes(5));
                        }

                        // Checked before any work so that a cancelled agent does not start an
                        // event run.
                        if (CancellationToken.IsCancellationRequested)
                        {
                            break;
                        }

                        // The interval is checked again because a policy change may have set it to
                        // zero while the loop waited; after a run, the next one is scheduled from
                        // the moment processing finished, not from the planned time.
                        if ((DateTime.Now > _nextSendEvents) && (_configuration.ConfigPolicy.IntervalEvents > 0))
                        {
                            Logger.Info("Performing ACS ProcessEvents");
                            // Resolved from the service container on each run rather than held in
                            // a field.
                            var eventProcessor = AgentResolver.Current.Resolve<DatabaseEventProcessor>();
                            eventProcessor.ProcessEvents();

                            _nextSendEvents = DateTime.Now + new TimeSpan(0, _configuration.ConfigPolicy.IntervalEvents, 0);
                            Logger.Info($"Next wakeup for ACS SendEvents set to {_nextSendEvents}");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Because _nextSendEvents is not advanced when ProcessEvents throws, the
                        // next timeout is negative, so the loop waits the five-minute fallback and
                        // then tries again.
                        Logger.Exception(ex, "Unexpected failure in ACS Agent background");
                    }
                }

                // Reached only when the loop ends through cancellation; if setup throws, the outer
                // catch logs the failure and the handlers stay subscribed.
                Controller.ApplicablePoliciesChanged -= Controller_ApplicablePoliciesChanged;
                _cim.ClientItemsChanged -= Controller_ClientItemsChanged;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Application Control Agent plugin failed to initialize.");
            }
        }

        /// <summary>
        /// Policies are applied before the signal, so the refresh is announced only after
        /// configurators, filters and display actions are updated; if ProcessPolicies throws, no
        /// signal is sent.
        /// </summary>
        private void Controller_ApplicablePoliciesChanged(ApplicablePoliciesChangedEventArgs args)
        {
            ProcessPolicies(args);
            SignalRefresh();
        }
        /// <summary>
        /// Client item changes need no local processing here; only the refresh event is set.
        /// </summary>
        private void Controller_ClientItemsChanged(Data.Contracts.Agent.ClientItems.ClientItemsChangedEventArgs args)
        {
            Logger.Info("ACS received notification of client items update");
            SignalRefresh();
        }

        /// <summary>
        /// The Global\ prefix places the event in the machine-wide kernel namespace, so processes
        /// in other sessions open the same object.
        /// </summary>
        const string AcsCSignalRefreshEvent = @"Global\AtrsASRefresh";
        /// <summary>
        /// Opens the existing event with Modify rights, which Set requires, and sets it without
        /// ever creating it. Returns false silently when the event does not exist yet, and false
        /// with a log entry on any other failure.
        /// </summary>
        private static bool SignalRefresh()
        {
            try
            {
                using (var signal = System.Threading.EventWaitHandle.OpenExisting(AcsCSignalRefreshEvent, System.Security.AccessControl.EventWaitHandleRights.Modify))
                {
                    signal.Set();
                }
                return true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to signal ACS Refresh");
                return false;
            }
        }

        /// <summary>
        /// Order matters here: interest is registered before the client item refresh so that the
        /// refresh fetches newly referenced items, and validity is checked only after it so those
        /// items can count.
        /// </summary>
        private void ProcessPolicies(ApplicablePoliciesChangedEventArgs args)
        {
            Logger.Info("ApplicationControl - ApplicablePoliciesChanged - Processing Policies");
            // lets clear all the existing data and reload it
            var policies = new List<ApplicationControlPolicyContract>();
            var configPolicies = new List<ApplicationControlConfigPolicyContract>();
            var networkFilters = new List<NetworkFilterPolicyContract>();

            // Set when RegisterInterest reports an item that is not yet available; either flag
            // triggers a single refresh pass after the loop.
            bool needApplicationActionRefresh = false;
            bool needFilterRefresh = false;
            try
            {
                // Lets get references to the info we'll need and register our interest in
                // client items referenced in policies.

                foreach (ApplicablePolicy policy in args.ApplicablePolicies)
                {
                    // Policies of any other subtype are ignored; a contract whose inner type does
                    // not match its subtype is logged and skipped.
                    if (policy.ClientItem.SubTypeId == ClientItemSubTypes.Policy.ApplicationControlPolicyId)
                    {
                        if (!(policy.ClientItem.InnerContract is ApplicationControlPolicyContract acsPolicy))
                        {
                            Logger.Warning($"Applicable policy {policy.PolicyId} InnerContract is not ApplicationControlPolicyContract");
                            continue;
                        }

                        policies.Add(acsPolicy);

                        // The |= operator does not short-circuit, so every list is still
                        // registered after an earlier one has already set the flag.
                        needFilterRefresh |= ProcessRegisterInterest(acsPolicy.ManditoryFilterIds);
                       
                        needFilterRefresh |= ProcessRegisterInterest(acsPolicy.NegativeFileFilterIds);
                        
                        needFilterRefresh |= ProcessRegisterInterest(acsPolicy.PositiveFileFilterIds);

                        needApplicationActionRefresh |= ProcessRegisterInterest(acsPolicy.ApplicationActionIds);

                        needApplicationActionRefresh |= ProcessRegisterInterest(acsPolicy.ChildApplicationActionIds);
                    }
                    else if (policy.ClientItem.SubTypeId == ClientItemSubTypes.Policy.ApplicationControlConfigPolicyId)
                    {
                        if (!(policy.ClientItem.InnerContract is ApplicationControlConfigPolicyContract configPolicyContract))
                        {
                            Logger.Warning($"Applicable policy {policy.PolicyId} InnerContract is not ApplicationControlPolicyContract");
                            continue;
                        }

                        configPolicies.Add(configPolicyContract);
                    }
                    else if (policy.ClientItem.SubTypeId == ClientItemSubTypes.Policy.ApplicationControlNetworkFilterId)
                    {
                        if (!(policy.ClientItem.InnerContract is NetworkFilterPolicyContract networkFilterPolicy))
                        {
                            Logger.Warning($"Applicable policy {policy.PolicyId} InnerContract is not NetworkFilterPolicyContract");
                            continue;
                        }

                        networkFilters.Add(networkFilterPolicy);
                    }
                }

                if (needApplicationActionRefresh || needFilterRefresh)
                {
                    // we have found referenced items that are needed for policies
                    // Lets see if they are available

                    try
                    {
                        Logger.Info("ACS Policy referenced items require update.");

                        var updatedItems = new List<ClientItem>();

                        // refresh my client itemcollction
                        var refreshedItems = _cim.RefreshClientItems();
                        // A null result counts as nothing refreshed, which leaves the count at
                        // zero and skips the retry loop.
                        if (refreshedItems != null)
                        {
                            updatedItems.AddRange(refreshedItems);
                        }
                        // there is a race condition where the client item collection refreshes while
                        // the repo is still refreshing. Keep going until they all get updated.
                        int attempts = 1;
                        int refreshedClientItems = updatedItems.Count;
                        // For example, if the first refresh returned 3 items and
                        // UpdateNeededClientItems then returns 2 and 0, the loop stops at attempt
                        // 3 with 5 items gathered; since attempts starts at 1, at most 9 further
                        // calls are made.
                        while (refreshedClientItems > 0 && attempts < 10)
                        {
                            attempts++;
                            var neededItems = _cim.UpdateNeededClientItems();
                            refreshedClientItems = neededItems?.Count ?? 0;
                            Logger.Info($"ACS Refresh Client Items: Received {refreshedClientItems} updates on attempt {attempts}");
                            if (refreshedClientItems > 0)
                            {
                                updatedItems.AddRange(neededItems);
                            }
                        }

                        Logger.Info($"ACS Policy Refresh Client Items: {updatedItems?.Count ?? 0} items in {attempts} attempts");
                    }
                    catch (Exception ex)
                    {
                        // A failed refresh does not stop processing; any policy whose items then
                        // fail to load is dropped later by PoliciesWithValidActionsAndFilters.
                        Logger.Exception(ex, $"Failed to update ACS policy referenced items");
                    }
                }
                try
                {
                    // A policy set made only of network filters clears the value; only rule or
                    // config policies keep the provider set.
                    if (policies.Count > 0 || configPolicies.Count > 0)
                    {
                        ApplicationControlAgent.SetAmsConfigurationProvider();
                    }
                    else
                    {
                        ApplicationControlAgent.ClearConfigurationProvider();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, $"Failed to update ACS Configuration provider");
                }
                Logger.Info("ApplicationControl - ApplicablePoliciesChanged - Processing Policies - Update Application Control Configuration");
                // Built separately, and _configuration is replaced only after the config policy
                // has been applied, so the loop keeps reading the old interval until then.
                var newConfiguration = new ApplicationControlConfiguration();
                // find properties in config policies - ordered by priority, takes first one

                var configPolicy = configPolicies.OrderBy(p => p.Priority)?.FirstOrDefault();
                // The lowest Priority value wins; when no config policy applies, a
                // default-constructed contract is used so nothing downstream receives null.
                if (configPolicy == null)
                {
                    configPolicy = new ApplicationControlConfigPolicyContract();
                }

                newConfiguration.ConfigPolicy = configPolicy;

                // This call logs its own failures, so a bad elevation string setup does not stop
                // the configurators or the filter rebuild.
                UpdateRequestRunAsAdmin(configPolicy);

                UpdateAllConfigurators(configPolicy);

                Logger.Info("ApplicationControl - ApplicablePoliciesChanged - Processing Policies - Update Application Control Configuration - Done");

                // The schedule is reset only when the interval changes, so repeating an unchanged
                // policy does not keep pushing the next run further out. For example, going from
                // 15 to 0 sets MaxValue, and going from 0 to 5 schedules a run five minutes from
                // now.
                if (_configuration != null && (newConfiguration.ConfigPolicy.IntervalEvents != _configuration.ConfigPolicy.IntervalEvents))
                {
                    if (newConfiguration.ConfigPolicy.IntervalEvents > 0)
                    {
                        _nextSendEvents = DateTime.Now + new TimeSpan(0, newConfiguration.ConfigPolicy.IntervalEvents, 0);
                    }
                    else
                    {
                        _nextSendEvents = DateTime.MaxValue;
                    }
                }

                // From here on, _cim calls go through the new configuration, including the
                // validity checks and the display action lookups below.
                _configuration = newConfiguration;
                try
                {
                    // A missing exefile\Shell key surfaces here as InvalidOperationException and
                    // is only logged.
                    UpdateUserRequestedElevation();
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed to configure UserRequestedElevation");
                }

                // Called even when the list is empty, which removes all of the provider's filters
                // from both connect layers.
                ProcessNetworkFilters(networkFilters);
                // Policies with any item that cannot be loaded are dropped here, and their
                // registry values are deleted.
                policies = PoliciesWithValidActionsAndFilters(policies);

                _currentApplicablePolicies = policies;

                // Depends on _currentApplicablePolicies having been assigned just above.
                UpdateDisplayXamlActions();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to process ACS ApplicablePolicies");

                // Rethrown after logging, which makes the calling handler skip SignalRefresh for a
                // failed update.
                throw;
            }
        }

        /// <summary>
        /// Opens or creates the policies key with read/write access. Deletes the value named by the
        /// ItemId string of each invalid policy, leaves values for valid ones untouched, and
        /// returns the valid policies in their input order.
        /// </summary>
        private List<ApplicationControlPolicyContract> PoliciesWithValidActionsAndFilters(
            List<ApplicationControlPolicyContract> policies)
        {
            var validPolicies = new List<ApplicationControlPolicyContract>();
            Logger.Info("Checking policies to ensure valid");
            using (var policyValues = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Policies\Elderen\AMS\Policies", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                //validate policies
                foreach (var policy in policies)
                {
                    if (IsValidPolicy(policy))
                    {
                        validPolicies.Add(policy);
                    }
                    else
                    {
                        //remove invalid policy if exists
                        policyValues.DeleteValue(policy.ItemId.ToString(), false);
                    }
                }
                return validPolicies;
            }
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first list that fails, so the remaining lists are
        /// never loaded for a policy that is already invalid.
        /// </summary>
        private bool IsValidPolicy(ApplicationControlPolicyContract policy)
        {
            return AreValidClientItems(policy.ItemId, policy.ApplicationActionIds) &&
                   AreValidClientItems(policy.ItemId, policy.ChildApplicationActionIds) &&
                   AreValidClientItems(policy.ItemId, policy.ManditoryFilterIds) &&
                   AreValidClientItems(policy.ItemId, policy.NegativeFileFilterIds) &&
                   AreValidClientItems(policy.ItemId, policy.PositiveFileFilterIds);
        }

        /// <summary>
        /// Loads each item by id; the first exception marks the policy invalid and ends the scan,
        /// and an empty list counts as valid.
        /// </summary>
        private bool AreValidClientItems(Guid policyId, IEnumerable<Guid> itemIds)
        {
            var valid = true;
            foreach (var itemId in itemIds)
            {
                try
                {
                    _cim.GetComClientItem(itemId, false);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, $"Error loading client item {itemId} for policy {policyId} will exclude that policy from applicable policies.");
                    valid = false;
                    break;
                }
            }
            return valid;
        }

        /// <summary>
        /// Maps each child element's lcid attribute, parsed as an int, to the element's text. A
        /// later element with the same lcid overwrites an earlier one, and an element whose lcid is
        /// missing or not numeric is logged and skipped.
        /// </summary>
        private void UpdateRequestRunAsAdmin(ApplicationControlConfigPolicyContract configPolicy)
        {
            try
            {
                // With no strings element the method returns early, so Configure is not called at
                // all, not even to apply AllowUserRequestedElevation.
                if (configPolicy.UserElevationStrings?.ChildNodes == null)
                {
                    Logger.Info("Configuration policy does not contain any elevation strings");
                    return;
                }

                var stringsByLCID = new Dictionary<int, string>();
                foreach (var node in configPolicy.UserElevationStrings.ChildNodes.OfType<XmlElement>())
                {
                    try
                    {
                        var lcid = int.Parse(node.GetAttribute("lcid"));
                        var txt = node.InnerText;

                        stringsByLCID[lcid] = txt;
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, $"Error parsing string from UserElevationStrings: \"{node.OuterXml}\".");
                    }
                }

                // A list supplied by the policy replaces the default map entirely instead of
                // merging with it. Two extensions that differ only in case make ToDictionary
                // throw, and the outer catch then logs the error and Configure is not called.
                var supportedExtensionsAndVerb = configPolicy.UserElevationSupportedExtensions?.Any() == true ? configPolicy.UserElevationSupportedExtensions.ToDictionary(x => x.Extension, x => x.Verb, StringComparer.OrdinalIgnoreCase) : _requestRunAsAdminExtensionsAndVerb;
                var runAsAdmin = AgentResolver.Current.Resolve<IRequestRunAsAdminSetup>();
                runAsAdmin.Configure(configPolicy.AllowUserRequestedElevation, stringsByLCID, supportedExtensionsAndVerb);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Error configuring request run as admin with updated policy.");
            }
        }

        /// <summary>
        /// Passes the same config policy to every resolved IConfigurator in turn; each failure is
        /// logged with the configurator's name, and the rest still run.
        /// </summary>
        private void UpdateAllConfigurators(ApplicationControlConfigPolicyContract configPolicy)
        {
            var configurators = AgentResolver.Current.ResolveAll<IConfigurator>();
            Logger.Info("ApplicationControl - UpdateAllConfigurators - Count:" + (configurators?.Count().ToString() ?? "'null'") + ".");
            foreach (var configurator in configurators)
            {
                try
                {
                    Logger.Info("ApplicationControl - UpdateAllConfigurators - Starting:" + $"{configurator.Name}" + ".");
                    configurator.Configure(configPolicy);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, $"Error Configuring `{configurator.Name}`.");
                }
            }
        }

        /// <summary>
        /// Removes the acsrunasadmin verb under exefile\Shell in HKCR. The false argument makes a
        /// missing subkey a no-op, but a missing Shell key throws.
        /// </summary>
        private void UpdateUserRequestedElevation()
        {

            // Remove legacy DC 'Elderen.Assistance.UserRequestedElevation'
            var rClasses = Registry.ClassesRoot.OpenSubKey(@"exefile\Shell", true);
            if (rClasses == null)
                throw new InvalidOperationException("Failed to get exefile\\Shell key");
            rClasses.DeleteSubKeyTree("acsrunasadmin", false);
        }

        /// <summary>
        /// Registers interest in every id and returns true if any RegisterInterest call returned
        /// false; null yields false. For example, with ids A and B where only B returns false, the
        /// result is true and A is still registered.
        /// </summary>
        private bool ProcessRegisterInterest(IEnumerable<Guid> clientItemIds)
        {
            if (clientItemIds == null)
                return false;
            var refresh = false;
            foreach (var ciid in clientItemIds)
            {
                refresh |= !_cim.RegisterInterest(ciid);
            }
            return refresh;
        }

        /// <summary>
        /// Hands the items to the display XAML action processor; failures, including those raised
        /// while the lazy item sequence is enumerated, are logged rather than propagated.
        /// </summary>
        private void UpdateDisplayXamlActions(IEnumerable<ClientItem> actionItems)
        {
            try
            {
                var displayXamlActionProcessor = AgentResolver.Current.Resolve<IDisplayXamlActionProcessor>();
                displayXamlActionProcessor.SaveDisplayXamlActions(actionItems);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"Error updating display xaml actions.");
            }
        }

        /// <summary>
        /// Gathers action and child action ids from all current policies into a set, so an id
        /// shared by two policies is looked up only once.
        /// </summary>
        private void UpdateDisplayXamlActions()
        {
            var actionIds = new HashSet<Guid>();
            foreach (var policy in _currentApplicablePolicies)
            {
                if (policy.ApplicationActionIds != null)
                    actionIds.AddRange(policy.ApplicationActionIds.ToArray());
                if (policy.ChildApplicationActionIds != null)
                    actionIds.AddRange(policy.ChildApplicationActionIds.ToArray());
            }
            UpdateDisplayXamlActions(GetClientItemsSafe(actionIds));
        }

        /// <summary>
        /// Lazy iterator, so items are loaded only as the processor enumerates them. Ids that throw
        /// or return null are skipped, so one bad item does not block the rest.
        /// </summary>
        private IEnumerable<ClientItem> GetClientItemsSafe(IEnumerable<Guid> itemIds)
        {
            foreach (var itemId in itemIds)
            {
                ClientItem result;
                try
                {
                    result = _cim.GetRawClientItem(itemId, false);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, $"Error loading client item {itemId}.");
                    result = null;
                }
                if (result != null)
                    yield return result;
            }
        }

        private void ExportXamlActions(ICollection<ClientItem> updatedActions)
        {
            var displayXamlActionProcessor = AgentResolver.Current.Resolve<IDisplayXamlActionProcessor>();
            displayXamlActionProcessor.SaveDisplayXamlActions(updatedActions);
        }

        /// <summary>
        /// Rebuilds every Elderen filter in the ALE connect layers from the given policies. An
        /// empty list removes all of them. Failures are logged and never propagate, so policy
        /// processing continues even when WFP is unavailable.
        /// </summary>
        private void ProcessNetworkFilters(IList<NetworkFilterPolicyContract> networkFilters)
        {
            try
            {
                var engine = FirewallEngine.Open(
                    "Elderen FWP Session",
                    SessionFlags.None);
                // Register the Elderen provider and the Elderen sublayer
                using (var tx = engine.BeginTransaction(TransactionFlags.None))
                {
                    engine.AddProvider(
                        ElderenProvider,
                        "Elderen Corporation",
                        "Elderen Application Firewall",
                        "ElderenACSvc",
                        ProviderFlags.Persistent);
                    engine.AddSublayer(
                        ElderenProvider,
                        ElderenApplicationControlSublayer,
                        "Elderen ACS",
                        SublayerFlags.Persistent,
                        0x7fff);
                    tx.Commit();
                }
                // Remove existing filters of the Elderen Provider from the ALE connect layers
                // this is to prevent duplicate filters for each interface / subinterface
                var existingFiltersv4 = engine.EnumFilters(ElderenProvider, Layers.AleAuthConnectV4);
                foreach (var filter in existingFiltersv4)
                {
                    var key = filter.FilterKey;
                    engine.RemoveFilter(key);
                }
                var existingFiltersv6 = engine.EnumFilters(ElderenProvider, Layers.AleAuthConnectV6);
                foreach (var filter in existingFiltersv6)
                {
                    var key = filter.FilterKey;
                    engine.RemoveFilter(key);
                }
                // Add Filters for each filter Dc
                using (var wtx = engine.BeginTransaction(TransactionFlags.None))
                {
                    // All contracts' filters are added inside one transaction; a contract that
                    // fails to convert or add is logged and skipped, and the rest are still
                    // committed.
                    foreach (var filter in networkFilters)
                    {
                        try
                        {
                            var wfpFilters = BuildWfpFilters(filter);
                            foreach (var wfpFilter in wfpFilters)
                            {
                                engine.AddFilter(wfpFilter, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex, "Failed to convert NetworkFilter DC to WPF");
                        }
                    }
                    wtx.Commit();
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to process ACS NetworkFilters");
            }
        }

        /// <summary>
        /// Produces one filter per enabled IP version: block filters when IsDeny is set, permit
        /// filters otherwise. Each filter gets a new random FilterKey, the contract's name and its
        /// ItemId as the description. With neither IpV4 nor IpV6 set, the list is empty.
        /// </summary>
        private static IList<NonCalloutFilter> BuildWfpFilters(NetworkFilterPolicyContract networkFilterContract)
        {
            var wfpFilters = new List<NonCalloutFilter>();

            // build appclassconditions
            var securityDescriptor = BuildAppClassSecurityDescriptor(networkFilterContract.ApplicationClassification);

            if (networkFilterContract.IsDeny)
            {
                // build both v4 and v6 filters if needed
                if (networkFilterContract.IpV4)
                {
                    var h = new BlockFilter
                    {
                        FilterKey = Guid.NewGuid(),
                        Name = networkFilterContract.Name,
                        Description = networkFilterContract.ItemId.ToString(),
                        Flags = FilterFlags.Persistent,
                        ProviderKey = ElderenProvider,
                        LayerKey = Layers.AleAuthConnectV4,
                        SublayerKey = ElderenApplicationControlSublayer,
                        Conditions =
                        {
                            new FilterCondition
                            {
                                // Every filter starts with this user id condition on the
                                // descriptor built from ApplicationClassification; the contract's
                                // own conditions are appended after it.
                                FieldKey = Fields.AleUserId,
                                MatchType = MatchType.Equal,
                                ConditionValue =  securityDescriptor
                            },
                        }
                    };

                    // Built separately for each layer; any condition the provider manager cannot
                    // build for that layer is left out of this filter.
                    var conditions = BuildFilterConditions(Layers.AleAuthConnectV4, networkFilterContract.Conditions);
                    foreach (var wfpCondition in conditions)
                    {
                        h.Conditions.Add(wfpCondition);
                    }

                    wfpFilters.Add(h);
                }

                if (networkFilterContract.IpV6)
                {
                    var h = new BlockFilter
                    {
                        FilterKey = Guid.NewGuid(),
                        Name = networkFilterContract.Name,
                        Description = networkFilterContract.ItemId.ToString(),
                        Flags = FilterFlags.Persistent,
                        ProviderKey = ElderenProvider,
                        LayerKey = Layers.AleAuthConnectV6,
                        SublayerKey = ElderenApplicationControlSublayer,
                        Conditions =
                        {
                         
                            new FilterCondition
                            {
                                FieldKey = Fields.AleUserId,
                                MatchType = MatchType.Equal,
                                ConditionValue = securityDescriptor
                            },
                        }
                    };

                    var conditions = BuildFilterConditions(Layers.AleAuthConnectV6, networkFilterContract.Conditions);
                    foreach (var wfpCondition in conditions)
                    {
                        h.Conditions.Add(wfpCondition);
                    }

                    wfpFilters.Add(h);
                }
            }
            else
            {
                // Permit

                if (networkFilterContract.IpV4)
                {
                    var h = new PermitFilter
                    {
                        FilterKey = Guid.NewGuid(),
                        Name = networkFilterContract.Name,
                        Description = networkFilterContract.ItemId.ToString(),
                        Flags = FilterFlags.Persistent,
                        ProviderKey = ElderenProvider,
                        LayerKey = Layers.AleAuthConnectV4,
                        SublayerKey = ElderenApplicationControlSublayer,
                        Conditions =
                        {
                            new FilterCondition
                            {
                                FieldKey = Fields.AleUserId,
                                MatchType = MatchType.Equal,
                                ConditionValue =  securityDescriptor
                            },
                        }
                    };

                    var conditions = BuildFilterConditions(Layers.AleAuthConnectV4, networkFilterContract.Conditions);
                    foreach (var wfpCondition in conditions)
                    {
                        h.Conditions.Add(wfpCondition);
                    }

                    wfpFilters.Add(h);
                }

                if (networkFilterContract.IpV6)
                {
                    var h = new PermitFilter
                    {
                        FilterKey = Guid.NewGuid(),
                        Name = networkFilterContract.Name,
                        Description = networkFilterContract.ItemId.ToString(),
                        Flags = FilterFlags.Persistent,
                        ProviderKey = ElderenProvider,
                        LayerKey = Layers.AleAuthConnectV6,
                        SublayerKey = ElderenApplicationControlSublayer,
                        Conditions =
                        {
                            new FilterCondition
                            {
                                FieldKey = Fields.AleUserId,
                                MatchType = MatchType.Equal,
                                ConditionValue = securityDescriptor
                            },
                        }
                    };

                    var conditions = BuildFilterConditions(Layers.AleAuthConnectV6, networkFilterContract.Conditions);
                    foreach (var wfpCondition in conditions)
                    {
                        h.Conditions.Add(wfpCondition);
                    }

                    wfpFilters.Add(h);
                }
            }

            return wfpFilters;
        }

        /// <summary>
        /// Null input yields an empty list, and conditions for which TryBuildFilterCondition
        /// returns false are dropped without logging.
        /// </summary>
        private static IList<FilterCondition> BuildFilterConditions(Guid layerId, IEnumerable<NetworkFilterCondition> networkFilterConditions)
        {
            var wfpFilterConditions = new List<FilterCondition>();

            foreach (var networkFilterCondition in networkFilterConditions ?? Enumerable.Empty<NetworkFilterCondition>())
            {
                if (FilterConditionProviderManager.TryBuildFilterCondition(layerId, networkFilterCondition, out var wfpFilterCondition))
                {
                    wfpFilterConditions.Add(wfpFilterCondition);
                }
            }

            return wfpFilterConditions;
        }
        #region SidHash

        /// <summary>
        /// Turns a classification name into a SID with CalculateHashSidString, then builds a
        /// self-relative descriptor whose DACL holds a single allow entry for that SID.
        /// </summary>
        private static GenericSecurityDescriptor BuildAppClassSecurityDescriptor(string classification)
        {
            var sid = new SecurityIdentifier(CalculateHashSidString(111, classification));

            var securityDescriptor = new CommonSecurityDescriptor(
                false, // isContainer
                false, //if set DaclPresent should be true.
                ControlFlags.DiscretionaryAclPresent | ControlFlags.SelfRelative, // when creating - dacl is automatically marked present
                null, // owner
                null, // group
                null, // system acl
                new DiscretionaryAcl(false, false, 1));

            // Add one dacl access for our sid
            securityDescriptor.DiscretionaryAcl.AddAccess(
                AccessControlType.Allow,
                sid,
                0x00020001, // generic read for our provider
                InheritanceFlags.None,
                PropagationFlags.None);

            securityDescriptor.GetSddlForm(AccessControlSections.All);

            return securityDescriptor;
        }

        /// <summary>
        /// Appends five sub-authorities to S-1-5-{domainId}, each read by BitConverter from four
        /// consecutive bytes of the 20-byte SHA-1 digest. For example, domainId 111 gives
        /// S-1-5-111-a-b-c-d-e, where a comes from bytes 0 to 3 and e from bytes 16 to 19.
        /// </summary>
        public static string CalculateHashSidString(int domainId, string entityName)
        {
            // Compute Entity SHA1 value and set as the next five RIDs
            byte[] hash = GetEntitySha1Hash(entityName);

            var referencedDomainHash = new[]
            {
    BitConverter.ToUInt32(hash, 0),
    BitConverter.ToUInt32(hash, 4),
    BitConverter.ToUInt32(hash, 8),
    BitConverter.ToUInt32(hash, 12),
    BitConverter.ToUInt32(hash, 16)
};

            var domainSidPrefix = $"S-1-5-{domainId}";

            string result = domainSidPrefix;
            for (var i = 0; i < 5; i++)
                result += $"-{referencedDomainHash[i]}";
            return result;
        }

        /// <summary>
        /// Hashes the UTF-16 bytes of the name, upper-cased by default using the current culture's
        /// rules, so names that differ only in case map to the same SID; a null name throws.
        /// </summary>
        static byte[] GetEntitySha1Hash(string entityName, bool upperCase = true)
        {
            // Capitalize Hex characters (because Windows uses upper case)
            byte[] entityBytes = Encoding.Unicode.GetBytes(upperCase ? entityName.ToUpper() : entityName);
            // Compute Entity SHA1
            byte[] hash;
            // Calling TransformFinalBlock on the whole input and then reading Hash gives the same
            // 20-byte digest as ComputeHash.
            using (var sha1 = SHA1.Create())
            {
                sha1.TransformFinalBlock(entityBytes, 0, entityBytes.Length);
                hash = sha1.Hash;
            }

            return hash;
        }

        #endregion //SidHash
    }
}
