/*
 * A command-line utility for the local agent: it initializes the agent environment and service
 * resolver, then picks an action from the first argument, matched without regard to case. The
 * actions write configuration values, stop or start the agent service, start registration, run a
 * task schedule once, or refresh and list client items. Named parameters come from GetParameter,
 * which searches the whole argument list. Errors are printed to the console rather than ending the
 * process with an exception, and AgentEnvironment.Shutdown runs once initialization has been
 * attempted, whatever happens after.
 */
using Elderen;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Elderen.Agent;
using Elderen.Agent.ClientItems;
using Elderen.Agent.Configuration;
using Elderen.Agent.TaskScheduler;
using Microsoft.Win32;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace AgentUtil
{
    class Program
    {
        static void Main(string[] args)
        {
            // This outer handler catches failures that escape the inner try, after the finally
            // block has run: a failed Initialize, and the "No command specified" exception from
            // GetCommand.
            try
            {
                try
                {
                    // The resolver must be set up from the built services before any command calls
                    // AgentResolver.Current.Resolve.
                    var builder = AgentEnvironment.Initialize();
                    AgentResolver.Initialize(builder.Build().Services, builder.Services);

                    // GetCommand sits outside the command try, so a missing command is reported as
                    // a startup error, not a command error.
                    string command = GetCommand(args);

                    try
                    {
                        // ToLowerInvariant lets "RunSchedule" and "RUNSCHEDULE" both reach the
                        // runschedule case.
                        switch (command.ToLowerInvariant())
                        {
                            case "runschedule":
                                RunSchedule(args);
                                break;

                            case "updateclientitems":
                                UpdateClientItems();
                                break;

                            case "clientitemsummary":
                                ClientItemSummary();
                                break;

                            case "register":
                                Register();
                                break;

                            case "settmsserver":
                                SetTMSServer(args);
                                break;

                            case "stop":
                                ControlService(ServiceOperation.Stop);
                                break;

                            case "start":
                                ControlService(ServiceOperation.Start);
                                break;

                            case "restart":
                                ControlService(ServiceOperation.Restart);
                                break;

                            case "enableverboselogging":
                                EnableVerboseLogging();
                                break;

                            case "disableverboselogging":
                                DisableVerboseLogging();
                                break;

                            // An unrecognized command prints usage and returns normally; no
                            // exception is raised.
                            default:
                                ShowUsage();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error processing command: \"{0}\": {1}", command, ex);
                    }
                }
                finally
                {
                    // Shutdown also runs when Initialize or GetCommand throws, because both are
                    // inside the try this finally guards.
                    AgentEnvironment.Shutdown();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during utility startup: {0}", ex);
            }
        }

        enum ServiceOperation
        {
            Start,
            Stop,
            Restart
        }

        static void ControlService(ServiceOperation operation)
        {
            var serviceControl = AgentResolver.Current.Resolve<IServiceControl>();

            switch (operation)
            {
                case ServiceOperation.Start:
                    Console.WriteLine("Starting agent service...");
                    serviceControl.Start();
                    Console.WriteLine("Agent service started.");
                    break;

                case ServiceOperation.Stop:
                    Console.WriteLine("Stopping agent service...");
                    serviceControl.Stop();
                    Console.WriteLine("Agent service stopped.");
                    break;

                // Restart is Stop followed directly by Start on the same IServiceControl, with no
                // separate wait between them.
                case ServiceOperation.Restart:
                    Console.WriteLine("Stopping agent service...");
                    serviceControl.Stop();
                    Console.WriteLine("Starting agent service...");
                    serviceControl.Start();
                    Console.WriteLine("Agent service restarted.");
                    break;

                // Reached only for a value outside the three named members, such as an integer
                // cast to ServiceOperation.
                default:
                    throw new ArgumentException("Unknown service control operation", "operation");
            }
        }

        static void SetTMSServer(string[] args)
        {
            string serverUri = GetParameter("serverUri", args, false);

            // also look for "serverUrl" in case user made a typo
            if (string.IsNullOrWhiteSpace(serverUri))
            {
                serverUri = GetParameter("serverUrl", args, false);
            }

            string serverName = GetParameter("serverName", args, false);

            if (!string.IsNullOrWhiteSpace(serverUri))
            {
                SetTMSServer(serverUri);
            }
            else if (!string.IsNullOrWhiteSpace(serverName))
            {
                serverUri = string.Format("https://{0}/TMS/", serverName);

                SetTMSServer(serverUri);
            }
            else
            {
                throw new ArgumentException("Must supply either -serverUri or -serverName", "args");
            }
        }

        static void SetTMSServer(string serverUri)
        {
            if (!serverUri.EndsWith("/", StringComparison.Ordinal))
                serverUri += "/";

            Console.WriteLine("Setting tmsBaseUrl to \"{0}\".", serverUri);

            Logger.Info("Setting tmsBaseUrl to \"{0}\".", serverUri);

            var agentConfig = (AgentConfigurationStorage)AgentResolver.Current.Resolve<IAgentConfigurationStorage>();

            agentConfig.SetValue("tmsBaseUrl", serverUri, RegistryValueKind.String);
        }

        static void EnableVerboseLogging()
        {
            var agentConfig = (AgentConfigurationStorage)AgentResolver.Current.Resolve<IAgentConfigurationStorage>();

            // These five TraceEventType flags combine to 0x1F and are stored as a DWord. The agent
            // only sees the change once it restarts, which is why the method ends with a restart.
            var logIncludeMask =
                TraceEventType.Critical |
                TraceEventType.Error |
                TraceEventType.Warning |
                TraceEventType.Information |
                TraceEventType.Verbose;

            agentConfig.SetValue("logIncludeTypeMask", logIncludeMask, RegistryValueKind.DWord);

            Console.WriteLine("Enabled verbose logging in the agent config. Restarting agent...");

            ControlService(ServiceOperation.Restart);
        }

        static void DisableVerboseLogging()
        {
            var agentConfig = (AgentConfigurationStorage)AgentResolver.Current.Resolve<IAgentConfigurationStorage>();

            // Same as the verbose mask but without Verbose, giving 0x0F.
            var logIncludeMask =
                TraceEventType.Critical |
                TraceEventType.Error |
                TraceEventType.Warning |
                TraceEventType.Information;

            agentConfig.SetValue("logIncludeTypeMask", logIncludeMask, RegistryValueKind.DWord);

            Console.WriteLine("Disabled verbose logging in the agent config. Restarting agent...");

            ControlService(ServiceOperation.Restart);
        }

        /// <summary>
        /// Gets the controller through AgentController.GetLocalControl rather than the resolver.
        /// Its own catch prints failures here, so Main's command handler never sees them.
        /// "Initiated" is printed once Register returns.
        /// </summary>
        static void Register()
        {
            try
            {
                var agentController = AgentController.GetLocalControl();

                agentController.Register();

                Console.WriteLine("Initiated registration.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error invoking agent registration: {0}", ex);
            }
        }

        /// <summary>
        /// Runs the updates in a fixed order: applicable policies, then unknown items, commands,
        /// actions, file filters and provisioned resources. Each call returns a collection whose
        /// Values are ClientItemUpdateResult entries. Policy results are reported in their own
        /// section after the other types.
        /// </summary>
        static void UpdateClientItems()
        {
            try
            {
                var clientItemManager = (ClientItemManager)AgentResolver.Current.Resolve<IClientItemsManager>();

                Console.WriteLine("Updating policy client items...");

                var policyUpdateResult = clientItemManager.UpdateApplicablePolicies();

                Console.WriteLine("Updating unknown client items...");

                var unknownUpdateResult = clientItemManager.UpdateUnknownClientItems();

                Console.WriteLine("Updating command client items...");

                var currentUpdateResult = clientItemManager.UpdateClientItems(ClientItemTypes.ClientCommandId);

                Console.WriteLine("Updating action client items...");

                var actionUpdateResult = clientItemManager.UpdateClientItems(ClientItemTypes.ApplicationAction);

                Console.WriteLine("Updating filter client items...");

                var filterUpdateResult = clientItemManager.UpdateClientItems(ClientItemTypes.FileFilter);

                Console.WriteLine("Updating provisioned resources...");

                var provisionedResourceUpdateResult = clientItemManager.UpdateClientItems(ClientItemTypes.WindowsSecurityProvisionedResourceId);

                Console.WriteLine("");
                Console.WriteLine("");

                // The concatenation is lazy and is walked again by each OfType query and by each
                // Count or Any. The underlying results are already computed, so the output stays
                // the same.
                var combinedResults =
                    unknownUpdateResult.Values
                        .Concat(currentUpdateResult.Values)
                        .Concat(actionUpdateResult.Values)
                        .Concat(filterUpdateResult.Values)
                        .Concat(provisionedResourceUpdateResult.Values);

                // Up-to-date items are only counted. Added, updated and removed items are listed
                // one per line.
                var upToDate = OfType(combinedResults, ClientItemUpdateResultType.None);
                var added = OfType(combinedResults, ClientItemUpdateResultType.Added);
                var updated = OfType(combinedResults, ClientItemUpdateResultType.Updated);
                var removed = OfType(combinedResults, ClientItemUpdateResultType.Removed);

                Console.WriteLine("{0} client items are up to date", upToDate.Count());
                WriteConsole("Added client item \"{0}\" ({1})", added);
                WriteConsole("Updated client item \"{0}\" ({1})", updated);
                WriteConsole("Removed client item \"{0}\" ({1})", removed);

                upToDate = OfType(policyUpdateResult.Values, ClientItemUpdateResultType.None);
                added = OfType(policyUpdateResult.Values, ClientItemUpdateResultType.Added);
                updated = OfType(policyUpdateResult.Values, ClientItemUpdateResultType.Updated);
                removed = OfType(policyUpdateResult.Values, ClientItemUpdateResultType.Removed);

                Console.WriteLine("");
                Console.WriteLine("{0} policies are up to date", upToDate.Count());
                WriteConsole("Added policy \"{0}\" ({1})", added);
                WriteConsole("Updated policy \"{0}\" ({1})", updated);
                WriteConsole("Removed policy \"{0}\" ({1})", removed);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error updating client items: {0}", ex);
            }
        }

        /// <summary>
        /// Reads the stored items by type without updating them. Unlike UpdateClientItems, it
        /// queries AgentPolicyId directly.
        /// </summary>
        static void ClientItemSummary()
        {
            try
            {
                var clientItemManager = (ClientItemManager)AgentResolver.Current.Resolve<IClientItemsManager>();

                var clientCommands = clientItemManager.GetItemsByType(ClientItemTypes.ClientCommandId);
                var agentPolicies = clientItemManager.GetItemsByType(ClientItemTypes.AgentPolicyId);
                var policyActions = clientItemManager.GetItemsByType(ClientItemTypes.ApplicationAction);
                var policyFilters = clientItemManager.GetItemsByType(ClientItemTypes.FileFilter);
                var provisionedResources = clientItemManager.GetItemsByType(ClientItemTypes.WindowsSecurityProvisionedResourceId);

                Console.WriteLine("{0} agent commands", clientCommands.Count());
                Console.WriteLine("{0} agent policies", agentPolicies.Count());
                Console.WriteLine("{0} policy actions", policyActions.Count());
                Console.WriteLine("{0} policy filters", policyFilters.Count());
                Console.WriteLine("{0} provisioned resources", provisionedResources.Count());

                // WriteConsole passes the name as argument 0 and the ItemId as argument 1, so
                // these formats print the id before the name.
                WriteConsole("Agent Command\t{1}\t{0}", clientCommands.Values);
                WriteConsole("Agent Policy\t{1}\t{0}", agentPolicies.Values);
                WriteConsole("Policy Action\t{1}\t{0}", policyActions.Values);
                WriteConsole("File Filter\t{1}\t{0}", policyFilters.Values);
                WriteConsole("Provisioned Resource\t{1}\t{0}", provisionedResources.Values);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error displaying client item summary: {0}", ex);
            }
        }

        /// <summary>
        /// Prints a blank separator line and then one formatted line per item, but only when there
        /// is at least one item; an empty sequence prints nothing.
        /// </summary>
        static void WriteConsole(string format, IEnumerable<ClientItem> items)
        {
            if (items.Any())
            {
                Console.WriteLine("");
                foreach (var item in items)
                {
                    Console.WriteLine(format, GetItemName(item), item.ItemId);
                }
            }
        }

        /// <summary>
        /// Keeps results whose ResultType equals the requested type and projects each one to its
        /// ClientItem.
        /// </summary>
        static IEnumerable<ClientItem> OfType(IEnumerable<ClientItemUpdateResult> updateResult, ClientItemUpdateResultType type)
        {
            return updateResult.Where(ur => ur.ResultType == type).Select(ur => ur.ClientItem);
        }

        /// <summary>
        /// Any exception while reading InnerContract.Name, such as a null InnerContract, leaves the
        /// name as "unknown", so one unreadable item does not abort a listing.
        /// </summary>
        static string GetItemName(ClientItem clientItem)
        {
            string ret = "unknown";

            try
            {
                ret = clientItem.InnerContract.Name;
            }
            catch (Exception)
            { }

            return ret;
        }

        static void ShowUsage()
        {
            Console.WriteLine("Use one of the following commands:");
            Console.WriteLine("\trunschedule -scheduleId {id}");
            Console.WriteLine("\tupdateclientitems");
            Console.WriteLine("\tclientitemsummary");
            Console.WriteLine("\tregister");
            Console.WriteLine("\tsettmsserver -serverUri {https://servername.com/Tms/}");
            Console.WriteLine("\tsettmsserver -serverName {servername}");
            Console.WriteLine("\tstop");
            Console.WriteLine("\tstart");
            Console.WriteLine("\trestart");
            Console.WriteLine("\tenableverboselogging");
            Console.WriteLine("\tdisableverboselogging");
        }

        /// <summary>
        /// The -scheduleId parameter is required, and a missing or non-Guid value throws. The
        /// -recordRun parameter is optional: if it is absent or not "true" or "false"
        /// (case-insensitive), the value is false, so "-recordRun True" gives true.
        /// </summary>
        static void RunSchedule(string[] args)
        {
            var scheduleIdStr = GetParameter("scheduleId", args);

            Guid scheduleId;

            if (!Guid.TryParse(scheduleIdStr, out scheduleId))
                throw new Exception(string.Format("Unable to parse scheduleId {0} as a Guid", scheduleIdStr));

            var recordRunValue = GetParameter("recordRun", args, false);

            bool recordRun;
            if (!bool.TryParse(recordRunValue, out recordRun))
                recordRun = false;

            var scheduleProcessor = AgentResolver.Current.Resolve<IScheduleProcessor>();

            scheduleProcessor.ProcessScheduleDue(scheduleId, recordRun);

            // The message is printed after ProcessScheduleDue returns.
            Console.WriteLine("Started to run task schedule {0}", scheduleId);
        }

        /// <summary>
        /// Compares every argument, including the command in args[0], with name after stripping
        /// leading '-' and '/' characters, ignoring case. It returns the next argument verbatim,
        /// even if that argument looks like another flag. For example, ["settmsserver",
        /// "/SERVERNAME", "host01"] gives "host01" for "serverName". Only the first match counts. A
        /// flag given as the last argument yields null, which throws unless throwIfNotFound is
        /// false.
        /// </summary>
        static string GetParameter(string name, string[] args, bool throwIfNotFound = true)
        {
            string param = null;

            for (int i = 0; i < args.Length; i++)
            {
                if (string.Compare(args[i].TrimStart('-', '/'), name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    i++;

                    if (i < args.Length)
                    {
                        param = args[i];
                    }

                    break;
                }
            }

            if (param == null && throwIfNotFound)
                throw new Exception(string.Format("Unable to find parameter -{0}", name));

            return param;
        }

        /// <summary>
        /// An empty or whitespace first argument prints usage before throwing, so the user sees the
        /// command list as well as the error.
        /// </summary>
        static string GetCommand(string[] args)
        {
            if (args.Length == 0 || string.IsNullOrWhiteSpace(args[0]))
            {
                ShowUsage();
                throw new Exception("No command specified.");
            }

            return args[0];
        }
    }
}
