/*
 * Scans every qualifying Windows user profile with each installed browser scanner, collects the
 * discovered extensions and sends them to Core as one XML inventory event. Profiles come from
 * WindowsProfileEnumerator and scanners come from BrowserDetector. Each distinct extension becomes
 * a resource keyed by source, browser and store ID. Each discovered copy also adds one row on the
 * agent's own resource that links the extension to its user and browser profile. An error in a
 * single scan or a single extension is logged and skipped; any other failure is logged and
 * rethrown to PowerShell.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Constants;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Models;
using Elderen.Agent.Automation;
using Elderen.Agent.Eventing;
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Data.Contracts.Agent.Events;
using Elderen.Diagnostics;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Automation
{
    /// <summary>
    /// PowerShell cmdlet: Invokes a browser extension inventory scan and sends the results to Core.
    /// Usage: Invoke-BrowserExtensionInventory
    /// </summary>
    [Cmdlet(VerbsLifecycle.Invoke, "BrowserExtensionInventory")]
    public class InvokeBrowserExtensionInventory : BaseElderenAgentPSCmdlet
    {
        /// <summary>
        /// Runs once per process before the first cmdlet instance, so agent initialisation comes
        /// before any scan.
        /// </summary>
        static InvokeBrowserExtensionInventory()
        {
            ApplicationControlAgent.EnsureInitialised();
        }

        protected override void ProcessRecord()
        {
            try
            {
                Logger.Info("InvokeBrowserExtensionInventory: Starting browser extension inventory scan.");

                // The agent ID serves both as the event's AgentId and as the guid attribute of the
                // agent's own resource.
                var agentId = CoreManagementAgent.GetAmsAgentId();

                // Step 1: Enumerate user profiles
                var profileEnumerator = new WindowsProfileEnumerator();
                var profiles = profileEnumerator.EnumerateProfiles();

                // Materialises the lazy enumeration once, because the enumerator yields from the
                // registry and counting it and then looping over it would read the registry twice.
                var profileList = profiles.ToList();
                Logger.Info("InvokeBrowserExtensionInventory: Found {0} user profile(s).", profileList.Count);

                // Step 2: Get installed browser scanners
                var scanners = BrowserDetector.GetInstalledScanners();
                // Returning here sends no event at all, so Core receives nothing rather than an
                // empty inventory.
                if (scanners.Count == 0)
                {
                    Logger.Info("InvokeBrowserExtensionInventory: No supported browsers detected. Nothing to inventory.");
                    return;
                }

                // Step 3: Gather all discovered extensions
                var allExtensions = new System.Collections.Generic.List<DiscoveredExtension>();
                foreach (var profile in profileList)
                {
                    foreach (var scanner in scanners)
                    {
                        // A failing scanner loses only that browser for that profile, and the
                        // remaining profile and scanner pairs are still scanned.
                        try
                        {
                            var extensions = scanner.ScanExtensions(profile);
                            allExtensions.AddRange(extensions);
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex, "InvokeBrowserExtensionInventory: Error scanning {0} extensions for profile {1}.", scanner.BrowserName, profile.Sid);
                        }
                    }
                }

                Logger.Info("InvokeBrowserExtensionInventory: Discovered {0} extension(s) across all profiles and browsers.", allExtensions.Count);

                // As with no browsers, an empty result sends no event.
                if (allExtensions.Count == 0)
                {
                    Logger.Info("InvokeBrowserExtensionInventory: No extensions found. Nothing to send.");
                    return;
                }

                // Step 4: Build inventory event
                var inventoryEvent = new InventoryEvent();
                inventoryEvent.AgentId = agentId;
                inventoryEvent.ThisResource.Element.SetAttributeValue("guid", agentId);

                // Cache resolved user resources to avoid redundant directory lookups
                var resolvedUsers = new System.Collections.Generic.Dictionary<string, int>();

                foreach (var extension in allExtensions)
                {
                    try
                    {
                        var source = SourceResolver.Resolve(extension.UpdateUrl);
                        // The key removes duplicates: the same store ID installed for two users,
                        // with an update URL on clients2.google.com and Browser Chrome, gives the
                        // key Chrome|Chrome|abc both times, so there is one resource but two
                        // inventory rows.
                        var agentExtKey = $"{source}|{extension.Browser}|{extension.StoreId}";

                        var resource = inventoryEvent.GetResource(agentExtKey);
                        // The store ID key, display name and identity row are written only when
                        // the resource is first created, so later duplicates keep the first
                        // extension's name.
                        if (resource == null)
                        {
                            var displayName = $"{extension.Name} ({extension.Browser})";
                            resource = inventoryEvent.AddResource(
                                agentExtKey,
                                BrowserExtensionGuids.ResourceTypeGuid,
                                displayName);

                            // Add the store ID resource type key for the browser extension resource type
                            var storeIdRtk = resource.Resource.ResourceTypeKeys[BrowserExtensionGuids.StoreIdRtkGuid];
                            storeIdRtk.Create = true;
                            storeIdRtk.Element.SetAttributeValue("Source", source);
                            storeIdRtk.Element.SetAttributeValue("Browser", extension.Browser);
                            storeIdRtk.Element.SetAttributeValue("StoreId", extension.StoreId);

                            // Add identity data row
                            var identityRow = resource.ResourceData.DataClasses[BrowserExtensionGuids.IdentityDataClassGuid].AddRow();
                            identityRow.Element.SetAttributeValue("c1", source);
                            identityRow.Element.SetAttributeValue("c2", extension.Browser);
                            identityRow.Element.SetAttributeValue("c3", extension.StoreId);
                        }

                        // Resolve user resource reference (cached per SID)
                        int userResourceRef = 0;
                        // For a cached SID, TryGetValue fills userResourceRef and skips the
                        // lookup; an empty SID leaves the value at zero.
                        if (!string.IsNullOrEmpty(extension.UserSid) && !resolvedUsers.TryGetValue(extension.UserSid, out userResourceRef))
                        {
                            try
                            {
                                var sid = new System.Security.Principal.SecurityIdentifier(extension.UserSid);
                                var userResource = inventoryEvent.GetResolvedSidResource(
                                    sid,
                                    ResourceTypes.User,
                                    true);
                                if (userResource != null)
                                {
                                    userResourceRef = userResource.ResourceRef;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Warning("InvokeBrowserExtensionInventory: Failed to resolve SID {0}: {1}", extension.UserSid, ex.Message);
                            }
                            resolvedUsers[extension.UserSid] = userResourceRef;
                        }

                        // Add inventory data row linking extension to user and browser profile
                        var extensionResRef = resource.ResourceRef;
                        // Inventory rows go on the agent's own resource, not on the extension
                        // resource, with one row for each discovered copy, duplicates included.
                        var inventoryRow = inventoryEvent.ThisResource.ResourceData
                            .DataClasses[BrowserExtensionGuids.InventoryDataClassGuid].AddRow();
                        inventoryRow.AddResourceRef("c1", extensionResRef);
                        // Column c2 is left out when no user was resolved, rather than written as
                        // zero.
                        if (userResourceRef != 0)
                            inventoryRow.AddResourceRef("c2", userResourceRef);
                        inventoryRow.Element.SetAttributeValue("c3", extension.Browser);
                        inventoryRow.Element.SetAttributeValue("c4", extension.BrowserProfile);
                        inventoryRow.Element.SetAttributeValue("c5", extension.Version);
                        inventoryRow.Element.SetAttributeValue("c6", extension.Enabled ? "1" : "0");
                        inventoryRow.Element.SetAttributeValue("c7", extension.InstallSource);
                    }
                    catch (Exception ex)
                    {
                        // Only this extension is skipped, and the loop continues with the next
                        // one.
                        Logger.Exception(ex, "InvokeBrowserExtensionInventory: Error building inventory for extension {0} ({1}).", extension.StoreId, extension.Browser);
                    }
                }

                // Step 5: Send inventory event to Core
                var eventData = new XmlEvent();
                eventData.AgentId = agentId;
                // Serialises the body without indentation.
                eventData.EventXml = inventoryEvent.Body.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                eventData.TargetId = DataLoading.Default;
                // Uses the internal item ID as the policy when one is available, or else the same
                // default as the target.
                eventData.PolicyId = GetInternalItemId() ?? DataLoading.Default;

                CoreManagementAgent.SendEvent(eventData);

                Logger.Info("InvokeBrowserExtensionInventory: Successfully sent inventory event with {0} extension(s).", allExtensions.Count);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "InvokeBrowserExtensionInventory: Failed to complete browser extension inventory.");
                // Rethrowing after logging lets PowerShell report the failure to the caller as a
                // terminating error.
                throw;
            }
        }
    }
}
