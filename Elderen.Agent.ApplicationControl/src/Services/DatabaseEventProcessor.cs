/*
 * Turns stored application-control records into XML inventory events and sends them through the
 * management agent. ProcessEvents claims pending action events, justifications and
 * process-metering records under one new GUID. It builds one InventoryEvent per policy, with one
 * data-class row per record, sends each event, and then deletes the claimed rows. If anything
 * before the deletion throws, it clears the claim instead and reports failure. The
 * getFileInfoFromFileHash overloads, GetFileResource and AddAdditionalHashes turn each record's
 * hash dictionary and user SID into resource references for the row. The method also forwards
 * AppVerifier .evtxml files found on disk, stamped with this agent's id.
 */
using Elderen.Agent.ApplicationControl.Models;
using Elderen.Agent.Eventing;
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Data.Contracts.Agent.Events;
using Elderen.Diagnostics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Zendedex.Security.Cryptography.Algorithms;
using DataClasses = Elderen.Data.Contracts.Agent.Constants.DataClasses;

namespace Elderen.Agent.ApplicationControl.Services
{
    public sealed class DatabaseEventProcessor
    {
        private readonly IAcsPendingEventsProvider _acsEvents;
        private readonly ICoreManagementAgent _coreManagementAgent;

        public DatabaseEventProcessor(IAcsPendingEventsProvider acsEvents, ICoreManagementAgent coreManagementAgent)
        {
            _acsEvents = acsEvents ?? throw new ArgumentNullException(nameof(acsEvents));
            _coreManagementAgent = coreManagementAgent ?? throw new ArgumentNullException(nameof(coreManagementAgent));
        }

        /// <summary>
        /// Resource-type keys that receive a file's hashes after the first, filled in this order.
        /// The length of this array caps how many extra hashes one file resource can carry.
        /// </summary>
        private static readonly Guid[] Hash_AdditionalNames = new[] {
            new Guid("{cf156747-98bc-4bfd-b211-8e922c44f787}"),
            new Guid("{b453fd57-5d5d-451c-931b-38747aa8bd1e}"),
            new Guid("{1c8241ac-cd81-433c-b71a-93318e636247}"),
            new Guid("{38666241-7c40-4f18-b21a-be6e7ffec54f}"),
            new Guid("{d36d59b3-9740-4330-a84e-dc6ffe3a4911}")
        };

        /// <summary>
        /// Sets dwFileRef from the record's hashes and dwUserRef from its SID string. A ref keeps
        /// its incoming value when no resource is found. Any exception is logged, and refs already
        /// set are kept; examples are an empty hash dictionary, which makes First throw, or a
        /// malformed SID, which makes the SecurityIdentifier constructor throw. Returns true only
        /// when the file ref is nonzero.
        /// </summary>
        private static bool getFileInfoFromFileHash(ACEventInternal evtVal, InventoryEvent evt, ref int dwFileRef, ref int dwUserRef)
        {
            try
            {
                var fileResource = GetFileResource(evt, evtVal.FileHahes);
                if (fileResource != null)
                {
                    dwFileRef = fileResource.ResourceRef;
                }
                else
                {
                    Logger.Warning("Failed to get event FileResource for file " + evtVal.FilePath + " processing ACS events");
                }

                var evtSid = new SecurityIdentifier(evtVal.UserSid);
                // Unlike the justification and metering overloads, this call asks for the User
                // resource type explicitly.
                var userInfo = evt.GetResolvedSidResource(evtSid, ResourceTypes.User, true);
                if (userInfo != null)
                {
                    dwUserRef = userInfo.ResourceRef;
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, "Failed to get event Resource references for file " + evtVal.FilePath + " processing ACS events");
            }

            return (dwFileRef != 0);
        }

        /// <summary>
        /// Same steps as the action-event overload, applied to justification records; only the SID
        /// resolve call and the log text differ.
        /// </summary>
        private static bool getFileInfoFromFileHash(ACJustificationInternal dbJustification, InventoryEvent evt, ref int dwFileRef, ref int dwUserRef)
        {
            try
            {
                var fileResource = GetFileResource(evt, dbJustification.FileHahes);
                if (fileResource != null)
                {
                    dwFileRef = fileResource.ResourceRef;
                }
                else
                {
                    Logger.Warning("Failed to get event FileResource for file " + dbJustification.FilePath + " processing ACS events");
                }

                var evtSid = new SecurityIdentifier(dbJustification.UserSid);
                var userInfo = evt.GetResolvedSidResource(evtSid, true);
                if (userInfo != null)
                {
                    dwUserRef = userInfo.ResourceRef;
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, "Failed to get event Resource references for file " + dbJustification.FilePath + " processing ACS justifications");
            }

            return (dwFileRef != 0);
        }

        /// <summary>
        /// Same steps applied to metering records. Log messages name the process id because these
        /// records are not identified by path here.
        /// </summary>
        private static bool getFileInfoFromFileHash(ACProcessMeteringInternal dbAppMetering, InventoryEvent evt, ref int dwPrimaryFileRef, ref int dwUserRef)
        {
            try
            {
                var fileResource = GetFileResource(evt, dbAppMetering.FileHahes);
                if (fileResource != null)
                {
                    dwPrimaryFileRef = fileResource.ResourceRef;
                }
                else
                {
                    Logger.Warning($"Failed to get event FileResource for process {dbAppMetering.ProcessId} while processing ACS metering");
                }

                var evtSid = new SecurityIdentifier(dbAppMetering.UserSid);
                var userInfo = evt.GetResolvedSidResource(evtSid, true);
                if (userInfo != null)
                {
                    dwUserRef = userInfo.ResourceRef;
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, $"Failed to get event Resource references for process {dbAppMetering.ProcessId} processing AppMetering events");
            }

            return (dwPrimaryFileRef != 0);
        }

        /// <summary>
        /// Returns true when at least one row or AppVerifier file was sent. It returns false when
        /// nothing was pending or when any failure reached the outer catch, which logs the
        /// exception.
        /// </summary>
        public bool ProcessEvents()
        {
            try
            {
                // Every fetch, delete and clear call below receives this claim, which ties them to
                // this run.
                var eventClaim = Guid.NewGuid();
                var bEvents = false;
                // Shared by all three loops and keyed by policy id, so each policy produces one
                // event. For example, two action records for policy A and one justification for
                // policy B build two InventoryEvents and lead to two SendEvent calls.
                Dictionary<Guid, InventoryEvent> evts = new Dictionary<Guid, InventoryEvent>();
                InventoryEvent evt = null;

                try
                {
                    foreach (ACEventInternal evtVal in  _acsEvents.GetEventsToReport(eventClaim))
                    {
                        if (!evts.TryGetValue(evtVal.PolicyId, out evt) || evt == null)
                        {
                            evt = new InventoryEvent();
                            evts[evtVal.PolicyId] = evt;
                        }
                        var eventDataClass = evt.ThisResource.ResourceData.DataClasses[DataClasses.ApplicationControlAction];
                        var dwFileRef = 0;
                        var dwUserRef = 0;

                        // The return value is not checked. A failed file lookup leaves dwFileRef
                        // at 0 and the row is still added with c2 set to 0. c4 is written only
                        // when a user ref was found.
                        getFileInfoFromFileHash(evtVal, evt, ref dwFileRef, ref dwUserRef);

                        var newEventRow = eventDataClass.AddRow();

                        newEventRow.AddResourceRef("c2", dwFileRef);
                        if (dwUserRef != 0)
                        {
                            newEventRow.AddResourceRef("c4", dwUserRef);
                        }

                        // The action layout puts the parent file in c6 and the secondary file in
                        // c7. A null or empty hash dictionary adds no reference.
                        ProcessParentOrSecondaryHashes(evtVal.ParentFileHahes, evt, newEventRow, "c6");
                        ProcessParentOrSecondaryHashes(evtVal.SecondaryFileHahes, evt, newEventRow, "c7");

                        if (!string.IsNullOrEmpty(evtVal.Arguments))
                        {
                            // Characters that are not valid in XML are removed first, so writing
                            // the attribute value cannot fail on them.
                            newEventRow.Element.SetAttributeValue("c8", CleanCommandline(evtVal.Arguments));
                        }

                        newEventRow.Element.SetAttributeValue("c1", evtVal.PolicyId);
                        // The "o" format writes a round-trip ISO 8601 string; after
                        // ToUniversalTime it ends in Z.
                        newEventRow.Element.SetAttributeValue("c3", evtVal.ActionsAppliedUTC.ToUniversalTime().ToString("o"));
                        if (!string.IsNullOrEmpty(evtVal.FilePath))
                        {
                            newEventRow.Element.Add(
                                                   new XElement("c5"),
                                                   new XCData(evtVal.FilePath)
                                                   );
                        }

                        bEvents = true;
                    }
                    foreach (ACJustificationInternal dbJustification in  _acsEvents.GetJustificationsToReport(eventClaim))
                    {
                        if (!evts.TryGetValue(dbJustification.PolicyId, out evt) || evt == null)
                        {
                            evt = new InventoryEvent();
                            evts[dbJustification.PolicyId] = evt;
                        }
                        // Justification rows use a different column layout from action rows. The
                        // user goes in c3, the time in c4, the justification text in c5, the path
                        // in c6, parent and secondary files in c7 and c8, and the arguments in c9.
                        var eventDataClass = evt.ThisResource.ResourceData.DataClasses[DataClasses.ApplicationJustifyAction];
                        var dwFileRef = 0;
                        var dwUserRef = 0;

                        getFileInfoFromFileHash(dbJustification, evt, ref dwFileRef, ref dwUserRef);

                        var newEventRow = eventDataClass.AddRow();

                        newEventRow.AddResourceRef("c2", dwFileRef);
                        if (dwUserRef != 0)
                        {
                            newEventRow.AddResourceRef("c3", dwUserRef);
                        }

                        ProcessParentOrSecondaryHashes(dbJustification.ParentFileHahes, evt, newEventRow, "c7");
                        ProcessParentOrSecondaryHashes(dbJustification.SecondaryFileHahes, evt, newEventRow, "c8");

                        if (!string.IsNullOrEmpty(dbJustification.Arguments))
                        {
                            newEventRow.Element.SetAttributeValue("c9", CleanCommandline(dbJustification.Arguments));
                        }
                        newEventRow.Element.SetAttributeValue("c1", dbJustification.PolicyId);
                        newEventRow.Element.SetAttributeValue("c4", dbJustification.ActionsAppliedUTC.ToUniversalTime().ToString("o"));
                        if (!string.IsNullOrEmpty(dbJustification.Justification))
                        {
                            newEventRow.Element.Add(
                                                   new XElement("c5"),
                                                   new XCData(dbJustification.Justification)
                                                   );
                        }
                        if (!string.IsNullOrEmpty(dbJustification.FilePath))
                        {
                            newEventRow.Element.Add(
                                                   new XElement("c6"),
                                                   new XCData(dbJustification.FilePath)
                                                   );
                        }

                        bEvents = true;
                    }

                    foreach (var dbAppMetering in  _acsEvents.GetProcessEventsToReport(eventClaim))
                    {
                        if (!evts.TryGetValue(dbAppMetering.PolicyId, out evt) || evt == null)
                        {
                            evt = new InventoryEvent();
                            evts[dbAppMetering.PolicyId] = evt;
                        }
                        // Metering rows hold the policy in c1, the process file in c2, the create
                        // and exit times in c4 and c5, the raw kernel and user times in c6 and c7,
                        // and the user in c8.
                        var eventDataClass = evt.ThisResource.ResourceData.DataClasses[DataClasses.ApplicationMetering];
                        var dwPrimaryFileRef = 0;
                        var dwUserRef = 0;
                        var dwParentFileRef = 0;

                        // The user reference lands in dwUserRef and goes to c8; dwParentFileRef
                        // stays zero, leaving c3 unset.
                        getFileInfoFromFileHash(dbAppMetering, evt, ref dwPrimaryFileRef,  ref dwUserRef);

                        var newEventRow = eventDataClass.AddRow();
                        newEventRow.Element.SetAttributeValue("c1", dbAppMetering.PolicyId);

                        newEventRow.AddResourceRef("c2", dwPrimaryFileRef);
                        if (dwParentFileRef != 0)
                        {
                            newEventRow.AddResourceRef("c3", dwParentFileRef);
                        }
                        // CreateTime and ExitTime are read as Windows FILETIME tick counts. A
                        // value outside the range FromFileTime accepts throws, and the whole run
                        // then ends in the catch that clears the claim.
                        newEventRow.Element.SetAttributeValue("c4", DateTimeOffset.FromFileTime(dbAppMetering.CreateTime).ToUniversalTime().ToString("o"));
                        newEventRow.Element.SetAttributeValue("c5", DateTimeOffset.FromFileTime(dbAppMetering.ExitTime).ToUniversalTime().ToString("o"));
                        newEventRow.Element.SetAttributeValue("c6", dbAppMetering.KernelTime);
                        newEventRow.Element.SetAttributeValue("c7", dbAppMetering.UserTime);
                        if (dwUserRef != 0)
                        {
                            newEventRow.AddResourceRef("c8", dwUserRef);
                        }
                        bEvents = true;
                    }
                    

                    // bEvents is true here only if one of the three loops added a row. AppVerifier
                    // files are handled later and do not count toward this test.
                    if (bEvents && evts != null && evts.Any())
                    {
                        foreach(var evtItem in evts)
                        {
                            if (evtItem.Value != null)
                            {
                                // Each policy gets a fresh EventId. TargetId is the fixed ACS
                                // constant, and PolicyId is the dictionary key that grouped the
                                // rows.
                                var xmlEvent = new XmlEvent
                                {
                                    AgentId = _coreManagementAgent.AgentId,
                                    EventXml = evtItem.Value.Element.ToString(SaveOptions.DisableFormatting),
                                    TargetId = Elderen.Data.Contracts.Agent.Constants.DataLoading.AcsDefaultId,
                                    EventId = Guid.NewGuid(),
                                    PolicyId = evtItem.Key
                                };
                                // If SendEvent throws for any policy, the remaining policies are
                                // not sent. Control jumps to the catch that clears the claim, and
                                // the delete calls below are skipped.
                                _coreManagementAgent.SendEvent(xmlEvent);
                            }
                        }
                    }

                    // The claimed rows are removed only after every policy event has been sent.
                    _acsEvents.DeleteEventsToReport(eventClaim);
                    _acsEvents.DeleteProcessEventsToReport(eventClaim);

                    // Appverifier
                    try
                    {
                        // AppVerifier output is picked up from an Elderen\AppVerifierLogs folder
                        // under the common application-data directory, if that folder exists.
                        var appVerifierLogs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Elderen\AppVerifierLogs");
                        if (Directory.Exists(appVerifierLogs))
                        {
                            var agentId = _coreManagementAgent.AgentId;
                            foreach (var appVerifierFile in Directory.EnumerateFiles(appVerifierLogs, "*.evtxml", SearchOption.TopDirectoryOnly))
                            {
                                // Each file is handled on its own. A failure is logged, the file
                                // is left in place for a later run, and the loop goes on to the
                                // next file.
                                try
                                {
                                    XDocument xmlEventFile;
                                    // DTD processing is prohibited and no resolver is set, so
                                    // loading a file does not fetch external DTDs or entities.
                                    using (var reader = XmlReader.Create(appVerifierFile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                                    {
                                        xmlEventFile = XDocument.Load(reader);
                                    }
                                    // Expects a root element with an
                                    // inventory/resources/resourceItem path. If any element on
                                    // that path is missing, Element returns null and the next use
                                    // throws, which is caught for this file only.
                                    var xmlResourceItem = xmlEventFile
                                        .Root
                                        .Element("inventory")
                                        .Element("resources")
                                        .Element("resourceItem");

                                    // The "b" format writes the agent GUID in braces. It replaces
                                    // whatever agent id the file held, both on the root and on the
                                    // resource item.
                                    xmlEventFile.Root.SetAttributeValue("agentId", agentId.ToString("b"));
                                    xmlResourceItem.SetAttributeValue("guid", agentId.ToString("b"));

                                    var xmlEvent = new XmlEvent
                                    {
                                        AgentId = agentId,
                                        EventXml = xmlEventFile.ToString(SaveOptions.DisableFormatting),
                                        TargetId = Elderen.Data.Contracts.Agent.Constants.DataLoading.AcsDefaultId,
                                        EventId = Guid.NewGuid(),
                                        PolicyId = Guid.Empty
                                    };
                                    _coreManagementAgent.SendEvent(xmlEvent);
                                    // The file is deleted only after SendEvent returns, so a file
                                    // that fails to send is tried again on a later call.
                                    File.Delete(appVerifierFile);
                                    bEvents = true;
                                }
                                catch(Exception exc)
                                {
                                    Logger.Exception(exc, TraceEventType.Warning, "Failed to process appverifier file {0}", appVerifierFile);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Catches failures outside the per-file handling, such as enumerating the
                        // folder. By this point the claimed rows have already been deleted, so
                        // such an error does not clear the claim.
                        Logger.Exception(exc, TraceEventType.Warning, "Failed to process appverifier file events");
                    }
                }
                catch(Exception)
                {
                    // On failure the claim is cleared instead of deleted. The exception is then
                    // rethrown to the outer catch, which logs it and returns false.
                    _acsEvents.ClearEventsToReport(eventClaim);
                    _acsEvents.ClearProcessEventsToReport(eventClaim);
                    
                    throw;
                }                                
                
                return bEvents;
            }
            catch(Exception exc)
            {
                Logger.Exception(exc, "Failed to process ACS events");
                return false;
            }
        }

        public static string CleanCommandline(string inString)
        {
            if (inString == null) return null;
            StringBuilder newString = new StringBuilder();
            char ch;
            for (int i = 0; i < inString.Length; i++)
            {
                ch = inString[i];
                if (XmlConvert.IsXmlChar((ch)))
                {
                    newString.Append(ch);
                }
            }

            return newString.ToString();
        }

        /// <summary>
        /// Picks the primary hash for the file resource: the SHA-1 entry if the dictionary holds
        /// one, otherwise the first entry in enumeration order. An empty dictionary makes First
        /// throw InvalidOperationException, which the callers catch. Every other hash is then
        /// written to the resource as an additional hash.
        /// </summary>
        private static ResourceInventory GetFileResource(InventoryEvent evt, Dictionary<Guid, string> hashes)
        {
            var firstHash = hashes.ContainsKey(HashAlgorithms.SHA1Id)
                                ? hashes.First(hash => hash.Key == HashAlgorithms.SHA1Id)
                                : hashes.First();
            
            var fileResource = evt.GetFileResource(firstHash.Value, firstHash.Key);

            AddAdditionalHashes(fileResource, hashes.Where(hash => hash.Key != firstHash.Key));

            return fileResource;
        }

        /// <summary>
        /// Adds a reference to column only when the hashes resolve to a resource. Null or empty
        /// dictionaries are skipped, and a missing resource or an exception is only logged, so that
        /// column stays unset on the row.
        /// </summary>
        private static void ProcessParentOrSecondaryHashes(Dictionary<Guid, string> hashes, InventoryEvent evt, ResourceDataClassRow newRow, string column)
        {
            try
            {
                if (hashes?.Count > 0)
                {
                    var resource = GetFileResource(evt, hashes);
                    if (resource != null)
                    {
                        newRow.AddResourceRef(column, resource.ResourceRef);
                    }
                    else
                    {
                        Logger.Warning($"Failed to get file resource for hash {hashes.First().Value}");
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, "Failed to get Resource references for parent or secondary file.");
            }
        }

        /// <summary>
        /// Writes each extra hash, with its algorithm GUID, to the next key listed in
        /// Hash_AdditionalNames. For example, three extra hashes fill the first three keys. With
        /// seven extra hashes, five are written, the warning is logged after the fifth, and the
        /// loop stops.
        /// </summary>
        private static void AddAdditionalHashes(ResourceInventory fileResource, IEnumerable<KeyValuePair<Guid, string>> hashes)
        {
            var count = 0;
            var total = Hash_AdditionalNames.Length;
            foreach (var hash in hashes)
            {
                var id = Hash_AdditionalNames[count];
                var key = fileResource.Resource.ResourceTypeKeys[id];
                key.Create = true;
                key.Element.SetAttributeValue("AlgorithmGuid", hash.Key);
                key.Element.SetAttributeValue("Hash", hash.Value);
                count++;
                if (count >= total)
                {
                    Logger.Warning($"More than {total} hashes were calculated, event will only be sent with the first ones.");
                    break;
                }
            }
        }
    }
}
