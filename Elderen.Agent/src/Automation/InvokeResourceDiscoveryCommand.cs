/*
 * Sends each discoverable resource through its COM discoverer and forwards the resulting XML to
 * the management agent as events. Resources already handled by an earlier discovery with the same
 * discoverer class are dropped. The rest are wrapped in one resourceDiscoverer XML request, and
 * the discoverer's answer is sent as an XmlEvent. Failures of each discovery call are logged and
 * collected so the loop keeps going, and one summarising exception is thrown only after every
 * discovery has been tried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Elderen.Agent.Discovery;
using Elderen.Diagnostics;
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.Events;
using Elderen.Data.Contracts.Agent.ResourceDiscovery;
using System.Xml.Linq;
using Elderen.Data.Contracts.Agent;
using Elderen.Extensions;

namespace Elderen.Agent.Automation
{
    [Cmdlet(VerbsLifecycle.Invoke, "ResourceDiscovery")]
    public class InvokeResourceDiscoveryCommand : BaseElderenAgentPSCmdlet
    {
        protected override void ProcessRecord()
        {
            var errors = new List<Exception>();
            // Fetched once and reused as AgentId on every event sent below.
            var amsAgentId = CoreManagementAgent.GetAmsAgentId();

            var discoveries = AgentController.GetLocalControl().GetDiscoverableResources();

            // Dictionary is clsidGuid - AgentResourceDiscoveryId
            // Set is resource Data.Availability.Id's
            Dictionary<Guid,HashSet<Guid>> processedResources = new Dictionary<Guid, HashSet<Guid>>();

            foreach (var discovery in discoveries)
            {
                HashSet<Guid> seen = new HashSet<Guid>();
                // A fresh set is stored in the map only after a successful call, so a class that
                // never succeeds leaves no record and later discoveries for it resend all their
                // resources.
                if (processedResources.ContainsKey(discovery.AgentResourceDiscoveryId))
                {
                    // Reuses the stored instance, which UnionWith below then grows in place.
                    seen = processedResources[discovery.AgentResourceDiscoveryId];
                }
                // Example: if an earlier discovery for the same class handled resources A and B,
                // and this one lists B and C, only C is sent.
                var todo = discovery.Resources.Where(r => !seen.Contains(r.ResourceId)).ToList();
                if (!todo.Any())
                {
                    Logger.Info("Discovered all resources via previous discoverer(s), skipping {0}", discovery.ResourceDiscoveryId);
                    continue;
                }

                IResourceDiscoverer2 discoverer = null;
                try
                {
                    // Creation errors skip this discovery without adding to the errors that make
                    // the cmdlet throw at the end.
                    discoverer = Activator.CreateInstance(Type.GetTypeFromCLSID(discovery.AgentResourceDiscoveryId)) as IResourceDiscoverer2;
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed to create Discoverer {0}", discovery.AgentResourceDiscoveryId);
                    continue;
                }
                // The as-cast yields null when the created object doesn't implement
                // IResourceDiscoverer2.
                if (discoverer == null)
                {
                    Logger.Warning("Discoverer {0} is not IResourceDiscoverer2", discovery.AgentResourceDiscoveryId);
                    continue;
                }

                var document = XDocument.Parse("<resourceDiscoverer/>");
                // Both ids are written in braced "b" GUID format.
                document.Root.SetAttributeValue(XName.Get("guid"), discovery.ResourceDiscoveryId.ToString("b"));
                document.Root.SetAttributeValue(XName.Get("clientTypeGuid"), discovery.AgentResourceDiscoveryId.ToString("b"));

                foreach (var resource in todo)
                {
                    // Parsing happens outside the try below, so an exception here leaves
                    // ProcessRecord instead of being collected.
                    document.Root.Add(XElement.Parse(resource.DiscoveryXml));
                }

                try
                {
                    var resultXml = discoverer.BuildDiscoveryXml(document.Root.ToString());
                    // Resources count as seen once the call returns, even with an empty result, so
                    // a later discovery of the same class won't send them again.
                    seen.UnionWith(todo.Select(r => r.ResourceId));
                    processedResources[discovery.AgentResourceDiscoveryId] = seen;
                    if (!string.IsNullOrEmpty(resultXml))
                    {
                        // PolicyId falls back to the data-loading constant when GetInternalItemId
                        // returns null.
                        var xmlEvent = new XmlEvent
                            {
                                AgentId = amsAgentId,
                                EventXml = resultXml,
                                TargetId = Elderen.Data.Contracts.Agent.Constants.DataLoading.ResourceDiscovery,
                                PolicyId = GetInternalItemId() ?? Elderen.Data.Contracts.Agent.Constants.DataLoading.ResourceDiscovery
                            };
                        Logger.Info("Discoverer {0} / {1} completed successfully", discovery.AgentResourceDiscoveryId, discovery.ResourceDiscoveryId);
                        CoreManagementAgent.SendEvent(xmlEvent);
                    }
                    else
                    {
                        // Stays empty unless the request is a product discovery, in which case the
                        // distinct hashes are added so the warning can identify the products.
                        var knownProductHashes = "";
                        if (todo.Any() && todo.First().DiscoveryXml.Contains("1a160ee1-61c1-41f2-8758-a7562e84b358")) // Product Discovery
                        {
                            knownProductHashes = String.Join(", ", todo.Select(r => GetSha256HashFromDiscovery(r.DiscoveryXml)).Distinct());
                        }
                        var todoAgentIds = string.Join(", ", todo.Select(r => r.ResourceId.ToString()));
                        Logger.Warning("Resource discoverer {0} / {1} did not return any discoveryXml (typically because files could not be found) Attempted to discoverer {2} files -- {3} -- {4}", 
                            discovery.AgentResourceDiscoveryId, discovery.ResourceDiscoveryId, todo.Count(), knownProductHashes, todoAgentIds);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed to perform resource discovery for {0} / {1}",
                        discovery.AgentResourceDiscoveryId, discovery.ResourceDiscoveryId);
                    // Collected rather than rethrown so the remaining discoveries still run.
                    errors.Add(ex);
                }
            }

            if (errors.Count > 0)
            {
                throw new Exception(string.Format("Failed to perform Resource discovery for {0} discoverers", errors.Count));
            }
        }

        /// <summary>
        /// Takes the 44 characters that start 44 past the first match of the id, decodes them as
        /// Base64 and returns them hex-encoded. Returns "-" when the id isn't found after position
        /// 0 or when substring or decoding fails.
        /// </summary>
        private string GetSha256HashFromDiscovery(string discoveryXml)
        {
            try
            {
                var productDiscoveryId = "1a160ee1-61c1-41f2-8758-a7562e84b358";
                var index = discoveryXml.IndexOf(productDiscoveryId);
                if (index > 0)
                {
                    return Convert.FromBase64String(discoveryXml.Substring(index + 44, 44)).ToHex();

                }
            }
            catch (Exception)
            {
                // Ignore
            }
            return "-";
        }
    }
}
