/*
 * Invoke-CompleteFileInventory inventories the resources of the single file named by FilePath and
 * sends the XML as one event aimed at DataLoading.ResourceDiscovery. Progress and failures go to
 * both the console and the log. A missing file, an empty result and any exception all end the
 * record without throwing to the caller.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Runtime.InteropServices;
using Elderen.Data.Contracts.Agent.Events;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Diagnostics;
using Elderen.Agent.FileInventory.Interop;
using Elderen.Agent.Management;
using Elderen.Agent.ClientItems;
using Elderen.Agent.Automation;

namespace Elderen.Agent.FileInventory.Automation
{
    [Cmdlet(VerbsLifecycle.Invoke, "CompleteFileInventory")]
    [Guid("67c52bc8-e1a8-4903-a820-d6a13533ef15")]
    public class PerformCompleteFileInventory : BaseFileInventoryAgentPSCmdlet
    {
        string _filePath;

        [Parameter(
            Position = 1,
            Mandatory = false,
            ParameterSetName = "Default")]
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }


        protected override void ProcessRecord()
        {

            try
            {
                // The agent id is read inside the try block, so a failure here is logged with the
                // file path instead of escaping the cmdlet.
                var amsAgentId = CoreManagementAgent.GetAmsAgentId();

                FileScanEngine scanInventoryEngine = new FileScanEngine();

                Console.WriteLine("Starting inventory of " + FilePath);
                Elderen.Diagnostics.Logger.Info("Starting inventory of " + FilePath);

                // FilePath is optional; when it is null, File.Exists returns false, so a call
                // without a path is reported as "does not exist" and returns.
                if (!File.Exists(FilePath))
                {
                    Console.WriteLine(FilePath + " - does not exist");
                    Elderen.Diagnostics.Logger.Error(FilePath + " - does not exist");
                    return;
                }
                var xmlResult = scanInventoryEngine.BuildCompleteFileResourceInventory(FilePath);

                // A null or empty XML result sends no event and is logged as an error.
                if (!string.IsNullOrEmpty(xmlResult))
                {
                    // Only AgentId, EventXml and TargetId are assigned; PolicyId is not set here,
                    // unlike the other inventory cmdlets.
                    var evt = new XmlEvent
                    {
                        AgentId = amsAgentId,
                        EventXml = xmlResult,
                        TargetId = DataLoading.ResourceDiscovery
                    };

                    CoreManagementAgent.SendEvent(evt);
                    Console.WriteLine("Sent inventory event for " + FilePath);
                    Elderen.Diagnostics.Logger.Info("Sent inventory event for " + FilePath);

                }
                else
                {
                    Console.WriteLine("Inventory event is empty for " + FilePath);
                    Elderen.Diagnostics.Logger.Error("Inventory event is empty for " + FilePath);

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Elderen.Diagnostics.Logger.Exception(ex, "Inventory failed for " + FilePath);

            }

        }
    }
}
