/*
 * Implements a diagnostic window for the local agent. The constructor builds a
 * dependency-injection host and resolves the local control client, the client item manager and the
 * cache data provider; on load it registers if needed and stores a first snapshot of cached client
 * items. Each button handler hands its work to RunOnBackgroundThread, which disables every button,
 * clears the results box, runs the work on a thread-pool task, prints any exception in red and
 * re-enables the buttons. Worker code writes output only through AddResultText and ClearResults,
 * which marshal onto the UI thread. OutputPolicyChanges compares the stored snapshot with a fresh
 * load and then replaces it.
 */
using Elderen.Agent;
using Elderen.Agent.ClientItems;
using Elderen.Agent.Management;
using Elderen.Agent.Services;
using Elderen.Diagnostics;
using Elderen.HttpConfig;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Win32;
using Zendedex.Agent.Util.Helpers;
using Zendedex.Reflection;
using Zendedex.Resolution;

namespace Zendedex.Agent.Util
{
    /// <summary>
    /// Form whose six buttons each start one check or action, with every result printed as lines in
    /// a read-only rich text box.
    /// </summary>
    public class UtilWindow : Form
    {
        /// <summary>
        /// Printed when a registration started by the Register button is still running after the 65
        /// second wait.
        /// </summary>
        const string RegistrationWaitTimeoutMessage = "Registration didn't complete in the allotted time, see logs for details.";
        const string UpdateWaitTimeoutMessage = "The update request didn't complete in the allotted time, see logs for details.";

        /// <summary>
        /// These three are assigned only when environment setup succeeds; on failure they stay
        /// null, and the buttons that would use them are disabled.
        /// </summary>
        readonly ClientItemManager clientItemManager;
        readonly ILocalControl client;
        readonly IClientItemCacheDataProvider _cacheDataProv;
        /// <summary>
        /// Snapshot of cached client item rows taken at load or by the last OutputPolicyChanges
        /// call; it serves as the "before" side of the next diff and is null until first loaded.
        /// </summary>
        DataTable _clientItemData;

        System.ComponentModel.IContainer components;
        Button updateButton;
        Button registerButton;
        Button logViewButton;
        Button exportLogsButton;
        RichTextBox resultsBox;
        Button viewClientItemCacheButton;
        Button statusButton;

        public UtilWindow()
        {
            // The controls must exist before the try block, because the catch path calls
            // DisableButtons, which touches every button.
            InitializeComponent();

            try
            {
                var builder = Host.CreateApplicationBuilder();

                // A second initialization in the same process is treated as fatal, so the catch
                // path below reports it and the window runs with its buttons disabled.
                AgentEnvironment.Initialize(builder, null, new[] { GetType().Assembly }, out var alreadyInitialized);
                if (alreadyInitialized) throw new Exception("Agent environment was already initialized.");
                AgentResolver.Initialize(builder.Build().Services, builder.Services); //create the resolver using the host builder

                // All three services come from the resolver built on the previous line, so they
                // must be resolved after it.
                client = AgentResolver.Current.Resolve<ILocalControlProvider>().LocalControl;
                clientItemManager = AgentResolver.Current.Resolve<IClientItemManagerProvider>().ClientItemManager;
                _cacheDataProv = AgentResolver.Current.Resolve<IClientItemCacheDataProvider>();

                // The load work runs through RunOnBackgroundThread, so the buttons stay disabled
                // until the first status and any registration wait have finished.
                Load += (s, e) =>
                {
                    RunOnBackgroundThread(() =>
                    {
                        var baseUrl = GetServerDisplayUrl();

                        AddResultText("Current server URL: " + baseUrl);

                        AddResultText("Getting initial status...");

                        // Registration is attempted here only when the agent is unregistered and a
                        // registration URL exists; with an empty URL the code goes straight to
                        // reporting the status.
                        if (!client.IsRegistered() && !string.IsNullOrEmpty(baseUrl))
                        {
                            client.Register();

                            // Polls every 50 ms for up to 65 seconds until the service reports it
                            // is no longer registering; the result of the wait is not checked, and
                            // the status is read either way.
                            Wait(65000, () => !client.IsRegistering());
                        }

                        var failMessage = client.GetLastRegistrationFailureMessage();
                        var isRegistered = client.IsRegistered();

                        AddResultText(string.Empty);

                        // Passes false so the first report never diffs policies, since no earlier
                        // snapshot exists to compare against.
                        ReportRegistrationStatus(isRegistered, failMessage, false);

                        if (isRegistered)
                        {
                            // Stores the baseline snapshot that a later Register or Update click
                            // compares against to list what changed.
                            _clientItemData = _cacheDataProv.LoadClientItemData();

                            var policies = client.GetApplicablePolicies();

                            AddResultText($"{policies.Length} applicable policies.");
                        }

                        return true;
                    });
                };
            }
            catch (Exception ex)
            {
                // Runs inline on the constructing thread, because the window has no handle yet, so
                // the buttons are disabled before the form is shown.
                DisableButtons();

                Logger.Exception(ex, "Failed to initialize the agent utility environment.");
                
                // The error is printed from the Load event rather than here, because the results
                // box has no window handle before the form loads, and Invoke needs one.
                Load += (s, e) =>
                {
                    AddResultText("Failed to initialize environment. Can't continue.", "red");
                    AddResultText(ex.Message, "red");
                };
            }
        }

        private void ClearResults()
        {
            // Invoke blocks the calling worker until the UI thread has cleared the box, so later
            // appends cannot land before the clear.
            resultsBox.Invoke(new MethodInvoker(() =>
            {
                resultsBox.Text = "";
            }));
        }

        /// <summary>
        /// Appends one line on the UI thread and blocks the caller until it is written; "green",
        /// "red", "blue" and "yellow" map to Green, Red, DarkBlue and DarkOrange, and any other
        /// name is written in whatever colour the selection already has.
        /// </summary>
        private void AddResultText(string text, string color = "black")
        {
            resultsBox.Invoke(new MethodInvoker(() =>
            {
                if (color != "black")
                {
                    // Moves the caret to the end with no selection, so the colour set next applies
                    // only to the text appended after it.
                    resultsBox.SelectionStart = resultsBox.TextLength;
                    resultsBox.SelectionLength = 0;

                    if (color == "green")
                        resultsBox.SelectionColor = Color.Green;

                    if (color == "red")
                        resultsBox.SelectionColor = Color.Red;

                    if (color == "blue")
                        resultsBox.SelectionColor = Color.DarkBlue;

                    if (color == "yellow")
                        resultsBox.SelectionColor = Color.DarkOrange;
                }

                resultsBox.AppendText(text);
                // Resets the colour before the newline, so the line break and any later black text
                // do not inherit the highlight.
                resultsBox.SelectionColor = resultsBox.ForeColor;
                resultsBox.AppendText(Environment.NewLine);
            }));
        }

        /// <summary>
        /// Runs the action on the window's thread and waits for it, as the WindowsBase dispatcher's
        /// Invoke did; Mono's dispatcher cannot invoke (it waits for ever or throws).
        /// </summary>
        private void InvokeOnUiThread(Action action)
        {
            if (InvokeRequired) Invoke(action); else action();
        }

        private void DisableButtons()
        {
            ChangeButtonsEnabledState(false);
        }

        private void EnableButtons()
        {
            ChangeButtonsEnabledState(true);
        }

        /// <summary>
        /// Every one of the six buttons is toggled together, so no second action can start while
        /// one is running.
        /// </summary>
        private void ChangeButtonsEnabledState(bool enabled)
        {
            InvokeOnUiThread(() =>
            {
                statusButton.Enabled = enabled;
                registerButton.Enabled = enabled;
                updateButton.Enabled = enabled;
                viewClientItemCacheButton.Enabled = enabled;
                logViewButton.Enabled = enabled;
                exportLogsButton.Enabled = enabled;
            });
        }

        /// <summary>
        /// The task is started and not awaited, so this returns at once on the UI thread; the work
        /// function's exceptions are caught inside the task, so the buttons are always re-enabled
        /// afterwards.
        /// </summary>
        private void RunOnBackgroundThread(Func<bool> workFunction)
        {
            DisableButtons();

            var task = new Task(() =>
            {
                // Each action begins with an empty results box, so its output replaces that of the
                // previous action.
                ClearResults();

                try
                {
                    workFunction();
                }
                catch (Exception e)
                {
                    // A remoting connection failure whose message contains "failed to connect"
                    // (case-insensitive) is reported as a stopped service and not logged; any
                    // other exception is logged. In both cases the message itself is then printed
                    // in red.
                    if (e is RemotingException && e.Message.IndexOf("failed to connect", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        AddResultText(string.Empty);
                        AddResultText("The agent service is not running.", "red");
                        AddResultText(string.Empty);
                    }
                    else
                    {
                        Logger.Exception(e, "Encountered exception.");
                        AddResultText(string.Empty);
                    }

                    AddResultText(e.Message, "red");
                }

                EnableButtons();
            });

            task.Start();
        }

        /// <summary>
        /// Prints one indented, coloured line per name. The ref flag makes sure a single blank line
        /// comes before the first printed item across consecutive calls: for example, with no added
        /// policies and two removed ones, the blank line comes before the first removed entry and
        /// the modified call adds none.
        /// </summary>
        void OutputItemChanges(IEnumerable<string> itemNames, string symbol, string typeName, string operation, string color, ref bool space)
        {
            foreach (var name in itemNames)
            {
                if (!space)
                {
                    AddResultText(string.Empty);
                    space = true;
                }

                AddResultText($"    {symbol} {typeName} '{name}' {operation}", color);
            }
        }

        /// <summary>
        /// These accessors read fixed column names from the cache table; the casts throw if the
        /// cell is DBNull or of another type.
        /// </summary>
        static Guid GetItemId(DataRow row) => (Guid)row["_ItemId"];

        static string GetItemName(DataRow row) => row["Name"].ToString();

        static DateTime GetLastModified(DataRow row) => (DateTime)row["Last Updated"];

        static string GetTypeName(DataRow row) => row["Type"].ToString();

        /// <summary>
        /// A row counts as a policy when its Type text equals the policy category name, ignoring
        /// case.
        /// </summary>
        static bool IsPolicyRow(DataRow row) => StringComparer.OrdinalIgnoreCase.Equals(GetTypeName(row), UtilConstants.AgentPoliciesCategoryName);

        static bool IsNotPolicyRow(DataRow row) => !IsPolicyRow(row);

        /// <summary>
        /// Prints the applicable policy count and the newest item change time, then diffs the
        /// stored snapshot against a fresh load. The snapshot is replaced as a side effect, so
        /// calling this twice in a row shows no changes the second time.
        /// </summary>
        void OutputPolicyChanges()
        {
            // Loads a snapshot first if none exists; a diff made right after that compares two
            // near-identical loads.
            if (_clientItemData == null)
            {
                _clientItemData = _cacheDataProv.LoadClientItemData();
            }

            var applicablePolicies = client.GetApplicablePolicies();

            AddResultText(string.Empty);
            AddResultText($"Applicable polices: {applicablePolicies.Length}");

            // Opens the cache database file directly only to read the newest last-modified value,
            // converted to local time; the value stays null when nothing is returned.
            var db = new ClientItemDatabase(clientItemManager.GetDatabaseLocation());

            DateTime? mostRecentLastModified;

            using (var conn = db.GetConnection())
            {
                mostRecentLastModified = db.GetMostRecentLastModified(conn)?.LocalDateTime;
            }

            AddResultText($"Most recent item change: {mostRecentLastModified}");

            // Keeps a reference to the old table before the field is overwritten, so the queries
            // below still see the prior rows.
            var priorData = _clientItemData;

            if (priorData != null)
            {
                var priorRows = priorData.Rows.OfType<DataRow>();

                _clientItemData = _cacheDataProv.LoadClientItemData();

                var newRows = _clientItemData.Rows.OfType<DataRow>();
                // Item id sets make the added and removed tests hash lookups: added means the id
                // is only in the new table, removed means it is only in the old one.
                var priorItemIds = priorRows.Select(r => (Guid)r["_ItemId"]).ToImmutableHashSet();
                var currentItemIds = newRows.Select(r => (Guid)r["_ItemId"]).ToImmutableHashSet();

                // These LINQ queries are lazy and run again each time they are counted or
                // enumerated below, but always against the two captured tables, so the results
                // stay the same.
                var added = newRows.Where(row => !priorItemIds.Contains(GetItemId(row)));
                var removed = priorRows.Where(row => !currentItemIds.Contains(GetItemId(row)));
                var updated = newRows.Where(row =>
                {
                    var itemId = GetItemId(row);

                    // Rows.Find looks the id up by the table's primary key, so the loaded table
                    // must have its key on the item id column; rows missing from the prior data
                    // are counted as added, not updated.
                    var priorRow = priorData.Rows.Find(itemId);
                    if (priorRow == null)
                    {
                        return false;
                    }
                    
                    // Modified means the same id with a different Last Updated value; the item's
                    // other columns are not compared.
                    return GetLastModified(row) != GetLastModified(priorRow);
                });
                // Non-policy items are reported as one combined added-or-updated list and sorted
                // out again below by id membership.
                var combined = added.Concat(updated);

                var addedPolicies = added.Where(IsPolicyRow);
                var removedPolicies = removed.Where(IsPolicyRow);
                var updatedPolicies = updated.Where(IsPolicyRow);

                AddResultText($"Policies added: {addedPolicies.Count()}");
                AddResultText($"Policies removed: {removedPolicies.Count()}");
                AddResultText($"Policies modified: {updatedPolicies.Count()}");

                var displayedChangeMsg = false;

                OutputItemChanges(addedPolicies.Select(GetItemName), "+", "Policy", "added", "green", ref displayedChangeMsg);
                OutputItemChanges(removedPolicies.Select(GetItemName), "-", "Policy", "removed", "red", ref displayedChangeMsg);
                OutputItemChanges(updatedPolicies.Select(GetItemName), "*", "Policy", "modified", "blue", ref displayedChangeMsg);

                var nonPolicyChanges = combined.Where(IsNotPolicyRow);

                if (displayedChangeMsg)
                {
                    AddResultText(string.Empty);
                }

                AddResultText($"Other items added or updated: {nonPolicyChanges.Count()}");

                // Reset so the non-policy list gets its own leading blank line, apart from the
                // policy section.
                displayedChangeMsg = false;

                foreach (var row in nonPolicyChanges)
                {
                    if (!displayedChangeMsg)
                    {
                        AddResultText(string.Empty);

                        displayedChangeMsg = true;
                    }

                    var itemId = GetItemId(row);
                    var itemName = GetItemName(row);
                    var typeName = GetTypeName(row);
                    // An id that was absent from the prior snapshot is shown as "+ added" in
                    // green; otherwise it is shown as "* modified" in blue.
                    var isAdded = !priorItemIds.Contains(itemId);
                    var symbol = isAdded ? "+" : "*";
                    var operation = isAdded ? "added" : "modified";
                    var color = isAdded ? "green" : "blue";

                    AddResultText($"    {symbol} {typeName} - '{itemName}' {operation}", color);
                }
            }
        }

        /// <summary>
        /// Waits up to a timeout for the function to return true.
        /// </summary>
        /// <returns>True if the function returned true, false if the timeout expired.</returns>
        bool Wait(int timeoutMs, Func<bool> isCompleteFunc)
        {
            // Sleeps before the first check, so even a condition that is already true costs 50 ms.
            // With 65000 ms the condition is checked roughly 1300 times, and because this is a
            // do-while, a timeout of 0 still gives one check.
            var timer = Stopwatch.StartNew();

            var isComplete = false;

            do
            {
                Thread.Sleep(50);

                if (isCompleteFunc())
                {
                    isComplete = true;

                    break;
                }
            } while (timer.ElapsedMilliseconds < timeoutMs);

            return isComplete;
        }

        /// <summary>
        /// A non-empty failure message takes priority: even a registered agent then returns false.
        /// True comes back only when registered with no failure message, and only that case can
        /// print policy changes. Every false result ends with a pointer to the logs.
        /// </summary>
        bool ReportRegistrationStatus(bool isRegistered, string lastFailMessage, bool outputPolicyChanges)
        {
            bool result;

            if (!string.IsNullOrEmpty(lastFailMessage))
            {
                if (isRegistered)
                {
                    AddResultText("The agent is registered, but the most recent re-registration attempt failed:");
                    AddResultText(lastFailMessage, "red");
                }
                else
                {
                    AddResultText("The agent hasn't registered since restart and the most recent attempt failed:");
                    AddResultText(lastFailMessage, "red");
                }

                result = false;
            }
            else if (isRegistered)
            {
                AddResultText("Registration was successful.");

                if (outputPolicyChanges)
                {
                    OutputPolicyChanges();
                }

                result = true;
            }
            else
            {
                AddResultText("The agent has not registered since last restart; unable to get the last failure message.");
                result = false;
            }

            if (!result)
            {
                AddResultText("");
                AddResultText("View logs for more information.");
            }

            return result;
        }

        /// <summary>
        /// Removes every case-sensitive "/Agent" from the registration URL, so a value ending in
        /// "/Agent" is shown without that segment; null or empty is returned unchanged.
        /// </summary>
        private string GetServerDisplayUrl()
        {
            var url = client.GetRegistrationUrl();

            //we want the display to be more like a UI url instead of the service url, so strip out the service path, if any
            if (!string.IsNullOrEmpty(url))
            {
                url = url.Replace("/Agent", "");
            }

            return url;
        }

        private void registerButton_Click(object sender, EventArgs e)
        {
            RunOnBackgroundThread(() =>
            {
                var baseUrl = GetServerDisplayUrl();

                // With no registration URL, nothing is attempted and the run ends with a red
                // message.
                if (string.IsNullOrEmpty(baseUrl))
                {
                    AddResultText("Registration Url is invalid. Verify that the BaseUrl is configured properly in the registry", "red");
                    return false;
                }

                AddResultText("Current server URL: " + baseUrl);

                CoreManagementAgent.GetAmsBaseUrlOriginal();
                var umBaseUrl = CoreManagementAgent.GetAmsBaseUrlOverride();

                if (!string.IsNullOrWhiteSpace(umBaseUrl))
                {
                    AddResultText("A overrride base url is configured.", "yellow");
                }

                AddResultText("Attempting to register...");

                // Register is called at most twice (tries 0 and 1), and only while it returns
                // false; the first call that returns true leads to the wait and the final report,
                // with no further tries.
                for (var tries = 0; tries <= 1; tries++)
                {
                    if (client.Register())
                    {
                        // A timeout here returns before reading the status, because a registration
                        // still in progress would give a stale failure message.
                        if (!Wait(65000, () => !client.IsRegistering()))
                        {
                            AddResultText("");
                            AddResultText(RegistrationWaitTimeoutMessage);

                            return false;
                        }

                        var failMessage = client.GetLastRegistrationFailureMessage();
                        var isRegistered = client.IsRegistered();

                        AddResultText("");

                        // Passes true so a successful registration also prints the policy and item
                        // changes since the last snapshot.
                        return ReportRegistrationStatus(isRegistered, failMessage, true);
                    }
                }

                AddResultText("Register failed.", "red");
                return false;
            });
        }

        private void updateButton_Click(object sender, EventArgs e)
        {
            RunOnBackgroundThread(() =>
            {
                var baseUrl = GetServerDisplayUrl();

                AddResultText("Current server URL: " + baseUrl);

                // Updating needs a registered agent, and the status is checked before any request
                // goes out.
                if (client.IsRegistered())
                {
                    AddResultText("Requesting applicable policies...");

                    // A false return means the request itself was not accepted; true means it was
                    // started, and completion is then polled for up to 65 seconds.
                    if (client.RequestApplicablePolicies())
                    {
                        var isComplete = Wait(65000, () => !client.IsGettingApplicablePolicies());

                        if (!isComplete)
                        {
                            AddResultText("");
                            AddResultText(UpdateWaitTimeoutMessage);

                            return false;
                        }

                        AddResultText("");

                        // An empty failure message after completion is treated as success, and
                        // only then are the changes diffed.
                        var failMessage = client.GetLastApplicablePoliciesFailureMessage();

                        if (string.IsNullOrEmpty(failMessage))
                        {
                            AddResultText("Applicable policies update completed.");

                            OutputPolicyChanges();

                            return true;
                        }
                        else
                        {
                            AddResultText("The request to get applicable policies failed:");
                            AddResultText(failMessage, "red");
                            AddResultText("");
                            AddResultText("View logs for more information.");

                            return false;
                        }
                    }
                    else
                    {
                        AddResultText("");
                        AddResultText("Failed to request applicable policies.  View logs for more information.");

                        return false;
                    }
                }
                else
                {
                    AddResultText("");
                    AddResultText("The agent hasn't registered since restart.  Please register before updating policies.");

                    return false;
                }
            });
        }

        private void viewClientItemCacheButton_Click(object sender, EventArgs e)
        {
            RunOnBackgroundThread(() =>
            {
                AddResultText("Opening Client Item Cache Viewer");

                Thread.Sleep(10);

                // The viewer is resolved and shown on the UI thread, so the new window belongs to
                // the thread that runs this form's message loop; errors are caught there, because
                // an exception in the invoked delegate would not otherwise reach the worker's
                // handler.
                InvokeOnUiThread(() =>
                {
                    try
                    {
                        AgentResolver.Current.Resolve<ClientItemCacheView>().Show();
                    }
                    catch (Exception ex)
                    {
                        AddResultText("Exception showing client item cache viewer:");
                        AddResultText(ex.Message);

                        Logger.Exception(ex, "Unable to show client item cache viewer.");
                    }
                });

                return true;
            });
        }

        private void logViewButton_Click(object sender, EventArgs e)
        {
            RunOnBackgroundThread(() =>
            {
                AddResultText("Opening Log Viewer");

                Thread.Sleep(10);

                InvokeOnUiThread(() =>
                {
                    try
                    {
                        AgentResolver.Current.Resolve<LogWindow>().Show();
                    }
                    catch (Exception ex)
                    {
                        AddResultText("Exception showing log viewer:");
                        AddResultText(ex.Message);

                        Logger.Exception(ex, "Unable to show log viewer.");
                    }
                });

                return true;
            });
        }

        private void exportLogsButton_Click(object sender, EventArgs e)
        {
            // The confirmation runs on the UI thread before any work starts; Cancel returns
            // without touching the buttons or the results box.
            if (MessageBox.Show("This will create an agent support file on your desktop that can be sent to Dratanor for further diagnosis.", "Continue", MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return;
            }

            RunOnBackgroundThread(() =>
            {
                AddResultText("Gathering support items");

                // A "zzz" offset such as +02:00 becomes +0200 once the colons are removed, so the
                // stamp can be used in file and folder names; the same stamp names both the
                // staging folder and the zip.
                var timestamp = DateTimeOffset.Now.ToString("yyyyMMdd-HHmmsszzz", CultureInfo.InvariantCulture).Replace(":", "");

                var tempDir = Path.GetTempPath();

                // Everything is first collected in a new folder under the temp directory, which is
                // then zipped as a whole.
                var targetPath = Directory.CreateDirectory(Path.Combine(tempDir, "dratanor-" + timestamp)).FullName;

                AddResultText("Exporting registry keys...");

                ExportSupportFile.ExportRegKey(@"HKLM\Software\Elderen", $"{targetPath}\\elderen.reg");
                ExportSupportFile.ExportRegKey(@"HKLM\Software\Policies\Elderen", $"{targetPath}\\policies.reg");

                AddResultText("Exporting logs...");

                // These four logs are expected to exist, so a failed export prints a red line; the
                // run continues in either case.
                ExportEventLog("PMAgent/Operational", targetPath);
                ExportEventLog("Application", targetPath);
                ExportEventLog("System", targetPath);
                ExportEventLog("Security", targetPath);

                // Optional channels are exported only when their log file exists, so their absence
                // produces no error line.
                ExportOptionalEventLog("Dratanor-PEAC-Application/Admin", targetPath);
                ExportOptionalEventLog("Dratanor-PEAC-Application/Operational", targetPath);
                ExportOptionalEventLog("Dratanor-PEAC-Driver/Admin", targetPath);
                ExportOptionalEventLog("Dratanor-PEAC-Driver/Operational", targetPath);

                AddResultText("Exporting Items...");

                ExportSupportFile.ExportClientItems(targetPath);

                AddResultText("Exporting Certificates...");

                ExportSupportFile.ExportAmsCert(targetPath);
                ExportSupportFile.ExportAgentCertInfo(targetPath);

                AddResultText("Exporting Sysinfo...");

                ExportSupportFile.GeneralChecks(targetPath);

                // Names the bundle after the machine and the timestamp, so bundles from different
                // machines or runs do not clash.
                var bundelPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"PrivilegeManagerSupport_{Environment.MachineName}_{timestamp}.zip");

                // ZipFile.CreateFromDirectory throws when the destination already exists, so an
                // older file with the same name is deleted first.
                if (File.Exists(bundelPath)) File.Delete(bundelPath);

                ZipFile.CreateFromDirectory(targetPath, bundelPath);

                AddResultText("Saved support bundle to desktop");

                // The staging folder is deleted recursively only after the zip has been written.
                Directory.Delete(targetPath, true);

                return true;
            });
        }

        private void ExportEventLog(string channelName, string targetPath)
        {
            // The file name is derived from the channel name by the helper, and the file is placed
            // in the staging folder.
            var fullTargetName = Path.Combine(targetPath, ExportLogsHelper.GetExportFileName(channelName));

            if (!ExportLogsHelper.ExportEventLog(channelName, fullTargetName))
            {
                AddResultText($"Unable to export the '{channelName}' event log, see logs for details.", "red");
            }
        }

        private void ExportOptionalEventLog(string channelName, string targetPath)
        {
            if (!ExportLogsHelper.ChannelLogFileExists(channelName)) return;

            ExportEventLog(channelName, targetPath);
        }

        /// <summary>
        /// Runs a chain of checks in order and stops with false at the first fatal one: agent id,
        /// registry key, install folder and service binary, HTTPS certificate binding, running
        /// service, base URL, registration, database file, applicable policies, and finally client
        /// item signatures. Some steps try a repair (starting the service, clearing an override,
        /// re-registering) before they give up.
        /// </summary>
        private void statusButton_Click(object sender, EventArgs e)
        {
            RunOnBackgroundThread(() =>
            {
                AddResultText($"Checking installation...");

                var agentId = CoreManagementAgent.GetAmsAgentId();

                // An all-zero id is treated as a missing identity and ends the checks at once.
                if (Guid.Empty.Equals(agentId))
                {
                    AddResultText("Agent Id is empty. Confirm that this machine has a valid hardware UUID.", "red");
                    return false;
                }

                var computerName = Environment.MachineName;

                AddResultText("Computer name: " + computerName);
                AddResultText("Agent Id: " + agentId.ToString());

                using (var agentRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Elderen\Agent"))
                {
                    // A missing key and a key with no values are both reported as an unconfigured
                    // install.
                    if (agentRegKey == null || agentRegKey.ValueCount == 0)
                    {
                        AddResultText("Agent registry not configured. Try re-installing.", "red");
                        return false;
                    }

                    var installFolder = agentRegKey.GetValue("MsiInstallPath") as string;
                    if (string.IsNullOrWhiteSpace(installFolder) || !Directory.Exists(installFolder))
                    {
                        AddResultText("Install folder does not exist " + installFolder, "red");
                        return false;
                    }

                    if (!File.Exists(installFolder + "Elderen.Agent.Service.exe"))
                    {
                        AddResultText("Agent Service not found.", "red");
                        return false;
                    }
                }

                // Looks for an HTTP.sys SSL binding whose AppId matches the agent's; without one
                // the checks stop, since HTTPS communication cannot work.
                var existingSslEntry = HttpApi.GetHttpSslConfig().FirstOrDefault(ssl => ssl.AppId == CoreManagementAgent.ElderenAgentHttpConfigAppId);
                if (existingSslEntry == null)
                {
                    AddResultText("Agent does not have a certificate for HTTPS communication. Try running C:\\Program Files\\Dratanor\\Powershell\\Elderen.Agent\\SetupAgent.ps1.", "red");
                    return false;
                }

                var sc = new ServiceController("ElderenAgent");

                if (sc.Status != ServiceControllerStatus.Running)
                {
                    AddResultText("Agent Service is not running, attempting to start.", "red");
                    // After Start the code waits a fixed 10 seconds and then refreshes the cached
                    // status, because ServiceController.Status keeps its old value until Refresh
                    // is called.
                    sc.Start();
                    Thread.Sleep(10000);
                    sc.Refresh();

                    if (sc.Status != ServiceControllerStatus.Running)
                    {
                        AddResultText("Failed to start agent service.", "red");
                        return false;
                    }
                }

                var umBaseUrl = CoreManagementAgent.GetAmsBaseUrlOriginal();
                var umBaseUrlOverride = CoreManagementAgent.GetAmsBaseUrlOverride();

                if (string.IsNullOrWhiteSpace(umBaseUrl))
                {
                    AddResultText("Base url is not configured.", "red");
                    return false;
                }

                if (!string.IsNullOrWhiteSpace(umBaseUrlOverride))
                {
                    AddResultText("A overrride base url is configured.", "yellow");
                }

                // The server is probed only when the agent is unregistered; an already registered
                // agent skips straight to the database check.
                if (!client.IsRegistered())
                {
                    var url = CoreManagementAgent.GetAmsBaseUrl();

                    // Short-circuit order matters: the original URL is tried only when the current
                    // URL fails and an override is set. If the current URL fails with no override,
                    // registration is still attempted below.
                    if (!VerifyServerIsResponsive(url) && !string.IsNullOrWhiteSpace(umBaseUrlOverride))
                    {
                        AddResultText($"Error when trying to connected to the Overridden Url {umBaseUrlOverride}, trying the original URL.", "yellow");

                        if (!VerifyServerIsResponsive(umBaseUrl))
                            return false;

                        // The override is cleared only after the original URL has answered, and
                        // the URL is re-read so the later error message names the address actually
                        // in use.
                        Logger.Info($"Clearing the current Overridden BaseUrl ({umBaseUrlOverride}), the Agent will reuse the Original BaseUrl ({umBaseUrl}) for now on.");

                        AddResultText($"Clearing the current Overridden BaseUrl ({umBaseUrlOverride}), the Agent will reuse the Original BaseUrl ({umBaseUrl}) for now on.", "yellow");

                        CoreManagementAgent.ClearAmsBaseUrlOverride();

                        url = CoreManagementAgent.GetAmsBaseUrl();
                    }

                    // Register is followed by a fixed 5 second sleep, not a poll, so a slower
                    // registration is reported here as not registered.
                    client.Register();
                    Thread.Sleep(5000);

                    if (!client.IsRegistered())
                    {
                        var lastMsg = client.GetLastRegistrationFailureMessage();

                        if (string.IsNullOrEmpty(lastMsg))
                        {
                            AddResultText($"The Agent is still not registered, verify {url} is available", "red");
                        }
                        else
                        {
                            AddResultText("The Agent is still not registered, registration reported the following error: " + lastMsg, "red");
                        }

                        return false;
                    }
                }

                var databasePath = clientItemManager.GetDatabaseLocation();
                if (!File.Exists(databasePath))
                {
                    AddResultText("Client items database is missing. Will kick off registration to create the database", "yellow");
                    // Registering is used as the way to recreate the database; a file still
                    // missing after 5 seconds is reported, but the checks go on.
                    client.Register();
                    Thread.Sleep(5000);

                    if (!File.Exists(databasePath))
                    {
                        AddResultText("Client items database is still missing, continuing checks.", "red");
                    }
                }

                var applicablePolicies = client.GetApplicablePolicies();

                if (applicablePolicies.Length == 0)
                {
                    AddResultText("No applicable policies. If the agent was just installed on this computer, this is expected. It may take 15 minutes before the server caches policies for the agent. To force policies to cache immediately, go to the Privilege Manager console > Admin > Configuration > General tab and click the Run Policy Targeting Update button.", "yellow");
                }
                else
                {
                    // A policy with either of these two ids counts as the scheduled policy-update
                    // policy.
                    var updatePoliciesGuid = Guid.Parse("6527b022-f19f-4326-87d9-c2d5c2f5f443");
                    var updatePoliciesInternetGuid = Guid.Parse("0ab71c1f-fa14-4759-997a-2dd128bdf361");

                    var updatePolicy = applicablePolicies.FirstOrDefault(ap => ap.PolicyId.Equals(updatePoliciesGuid) || ap.PolicyId.Equals(updatePoliciesInternetGuid));
                    if (updatePolicy == null)
                    {
                        AddResultText("Update applicable policies scheduled policy is missing. Forcing update of policies.", "yellow");

                        // When that policy is missing, one forced re-registration and 5 second
                        // pause is tried, and the policy list is re-read before the check is
                        // repeated.
                        client.Register();

                        Thread.Sleep(5000);

                        applicablePolicies = client.GetApplicablePolicies();

                        updatePolicy = applicablePolicies.FirstOrDefault(ap => ap.PolicyId.Equals(updatePoliciesGuid) || ap.PolicyId.Equals(updatePoliciesInternetGuid));

                        if (updatePolicy == null)
                        {
                            AddResultText("Update applicable policies scheduled policy is still missing. This will prevent the agent from automatically update.", "red");
                        }
                    }

                    AddResultText($"{applicablePolicies.Length} applicable policies");
                }

                var db = new ClientItemDatabase(clientItemManager.GetDatabaseLocation());

                var validCount = 0;
                var invalidCount = 0;

                AddResultText($"Checking client items, please wait.");

                using (var conn = db.GetConnection())
                using (var reader = db.GetClientItems(conn))
                {
                    // Reader columns are used by position: 0 item id, 4 stored hash, 5 expected
                    // hash, 6 item data; this order has to match the query in GetClientItems.
                    while (reader.Read())
                    {
                        // Rows with no expected hash are skipped entirely, and rows whose hash
                        // differs are skipped by the ordinal compare below, so neither kind is
                        // counted as valid or invalid.
                        if (reader.IsDBNull(5)) continue;

                        var itemId = reader.GetGuid(0);
                        var itemHash = reader.GetString(4);
                        var expectedHash = reader.IsDBNull(5) ? "" : reader.GetString(5);
                        var itemData = reader.IsDBNull(6) ? "" : reader.GetString(6);

                        if (string.Compare(itemHash, expectedHash, StringComparison.Ordinal) != 0) continue; //only try to validate it if it has the correct hash

                        var detachedSignatures = db.GetDetachedSignatures(itemId, conn);

                        if (clientItemManager.IsValidClientItem(itemId, itemData, detachedSignatures))
                        {
                            validCount++;
                        }
                        else
                        {
                            invalidCount++;
                        }

                        // Stops reading once invalidCount reaches 6, so at most six invalid items
                        // are checked; the valid count reflects only rows read up to that point.
                        if (invalidCount > 5) break;
                    }
                }

                AddResultText($"Found {validCount} valid cached client items");

                if (invalidCount > 0)
                {
                    var countStringDisplay = $"{invalidCount}";
                    // Since the loop stops at 6, a count of 6 is shown as "6 or more"; counts from
                    // 1 to 5 are exact.
                    if (invalidCount > 5)
                    {
                        countStringDisplay += " or more";
                    }

                    AddResultText($"Found " + countStringDisplay + " invalid cached client items. Verify that the client items are being signed by an allowed algorithm.", "red");
                    return false;
                }

                return true;
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the six buttons and the read-only results box, applies their layout and text
        /// from the form's resources, and wires each button's Click to its handler; the form is
        /// fixed-size with no maximize button.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(UtilWindow));
            this.updateButton = new System.Windows.Forms.Button();
            this.registerButton = new System.Windows.Forms.Button();
            this.logViewButton = new System.Windows.Forms.Button();
            this.exportLogsButton = new System.Windows.Forms.Button();
            this.resultsBox = new System.Windows.Forms.RichTextBox();
            this.viewClientItemCacheButton = new System.Windows.Forms.Button();
            this.statusButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // updateButton
            // 
            resources.ApplyResources(this.updateButton, "updateButton");
            this.updateButton.Name = "updateButton";
            this.updateButton.UseVisualStyleBackColor = true;
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            // 
            // registerButton
            // 
            resources.ApplyResources(this.registerButton, "registerButton");
            this.registerButton.Name = "registerButton";
            this.registerButton.UseVisualStyleBackColor = true;
            this.registerButton.Click += new System.EventHandler(this.registerButton_Click);
            // 
            // logViewButton
            // 
            resources.ApplyResources(this.logViewButton, "logViewButton");
            this.logViewButton.Name = "logViewButton";
            this.logViewButton.UseVisualStyleBackColor = true;
            this.logViewButton.Click += new System.EventHandler(this.logViewButton_Click);
            // 
            // exportLogsButton
            // 
            resources.ApplyResources(this.exportLogsButton, "exportLogsButton");
            this.exportLogsButton.Name = "exportLogsButton";
            this.exportLogsButton.UseVisualStyleBackColor = true;
            this.exportLogsButton.Click += new System.EventHandler(this.exportLogsButton_Click);
            // 
            // resultsBox
            // 
            resources.ApplyResources(this.resultsBox, "resultsBox");
            this.resultsBox.Name = "resultsBox";
            this.resultsBox.ReadOnly = true;
            // 
            // viewClientItemCacheButton
            // 
            resources.ApplyResources(this.viewClientItemCacheButton, "viewClientItemCacheButton");
            this.viewClientItemCacheButton.Name = "viewClientItemCacheButton";
            this.viewClientItemCacheButton.UseVisualStyleBackColor = true;
            this.viewClientItemCacheButton.Click += new System.EventHandler(this.viewClientItemCacheButton_Click);
            // 
            // statusButton
            // 
            resources.ApplyResources(this.statusButton, "statusButton");
            this.statusButton.Name = "statusButton";
            this.statusButton.UseVisualStyleBackColor = true;
            this.statusButton.Click += new System.EventHandler(this.statusButton_Click);
            // 
            // UtilWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.statusButton);
            this.Controls.Add(this.viewClientItemCacheButton);
            this.Controls.Add(this.resultsBox);
            this.Controls.Add(this.exportLogsButton);
            this.Controls.Add(this.logViewButton);
            this.Controls.Add(this.registerButton);
            this.Controls.Add(this.updateButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "UtilWindow";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Probes the registration service endpoint under the given base URL and returns true only
        /// when a 200 OK comes back, either first time or after a TLS 1.2 retry. GetResponse raises
        /// WebException for error statuses, so those go to the retry path, and the else branches
        /// see only other non-OK codes.
        /// </summary>
        private bool VerifyServerIsResponsive(string url)
        {
            AddResultText("Agent is not registered, attempting to register with " + url, "red");

            AddResultText("Verifying " + url + " is available", "black");

            // The endpoint path is appended to the base URL as given, so a base URL with a
            // trailing slash yields a double slash.
            var ac = url + "/Agent/AgentRegistration4.svc";

            try
            {
                using (var response = (HttpWebResponse)WebRequest.Create(ac).GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        AddResultText("Server is available", "black");
                    }
                    else
                    {
                        AddResultText($"Unexpected response from server {response.StatusCode}", "red");

                        return false;
                    }
                }
            }
            catch (WebException)
            {
                AddResultText("Web Exception caught while attempting to communicate with server", "red");

                // Tests whether the running framework defines this protocol value before setting
                // it; if the value is undefined the check ends with false.
                var enumDefined = Enum.IsDefined(typeof(SecurityProtocolType), 0xC00); //SecurityProtocolType.Tls12

                if (!enumDefined)
                {
                    AddResultText("TLS 1.2 is not supported on this machine. The server and endpoint may not be able to communicate.", "red");

                    return false;
                }

                AddResultText("Attempting to use TLS 1.2", "black");

                // This sets the protocol for the whole process, so every later WebRequest in this
                // utility also uses TLS 1.2 only.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // An exception thrown by this retry is not caught by the sibling catch below; it
                // leaves this method and is reported by RunOnBackgroundThread's handler.
                using (var response = (HttpWebResponse)WebRequest.Create(ac).GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        AddResultText("Server is available when using TLS 1.2, verify that the .NET registry settings for SchUseStrongCrypto are configured correctly.", "black");
                    }
                    else
                    {
                        AddResultText($"Unexpected response from server {response.StatusCode}", "red");

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, is printed for any failure
                // other than a WebException.
                AddResultText($"Unexpected exception caught while attempting to communicate with server, {ex}", "red");

                return false;
            }

            return true;
        }
    }
}
