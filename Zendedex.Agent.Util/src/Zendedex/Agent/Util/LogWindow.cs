/*
 * Shows the agent's operational event log, or a chosen .evtx file, in a filterable grid with
 * coloring and row annotations. Loading the form fires the refresh tick, which runs GetLogs, then
 * GetLogsImpl, then LogRecordCollection. Each read appends only records newer than lastEventId to
 * the shared DataTable, and a one-second timer repeats this for the live log. UpdateRowFilter
 * rebuilds the DataView filter from the severity checkboxes, the module combo and the search
 * tokens that SearchTimer_Tick parses. Per-row state lives in the Metadata column as bit flags.
 * GUIDs in messages are swapped for names loaded at construction from the client items database.
 */
using Elderen.Agent.ClientItems;
using Elderen.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics.Eventing.Reader;
using System.ServiceProcess;
using Microsoft.Win32;
using Zendedex.Agent.Util.Helpers;

namespace Zendedex.Agent.Util
{
    /// <summary>
    /// Form that owns the log table, the two timers, the name cache and the search token lists.
    /// Every handler below works on that shared state on the UI thread. The exceptions are the
    /// registry/service update and the export, which run on background tasks.
    /// </summary>
    public class LogWindow : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblModules;
        private System.Windows.Forms.ComboBox cbModules;
        private System.Windows.Forms.Label lblFilter;
        private System.Windows.Forms.TextBox tbFilter;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.CheckBox cbAutoScroll;
        private System.Windows.Forms.CheckBox cbFilterError;
        private System.Windows.Forms.CheckBox cbFilterWarning;
        private System.Windows.Forms.CheckBox cbFilterInfo;
        private System.Windows.Forms.CheckBox cbFilterTrace;
        private System.Windows.Forms.DataGridView dataGrid;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem logsToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem localZendedexLogToolStripMenuItem;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem autoUpdateToolStripMenuItem;
        private ToolStripMenuItem clearToolStripMenuItem;
        private ToolStripMenuItem maximumRowCountToolStripMenuItem;
        private ToolStripMenuItem verboseLoggingRequiresAdministratorRightsToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;

        /// <summary>
        /// Bit flags kept in each row's Metadata column. Code sets a flag with `|` and tests it
        /// with (metadata | flag) == metadata. That test is true exactly when the flag's bit is
        /// already set, e.g. 0x5 | 0x1 == 0x5.
        /// </summary>
        private int ENUM_Bookmarked = 0x0001;
        private int ENUM_ProcessFollowed = 0x0002;
        private int ENUM_ParentFollowed = 0x0004;
        private int ENUM_GuidResolved = 0x0008;

        /// <summary>
        /// Row cap, applied only while reading the live log. The Maximum Row Count menu can set it
        /// from 1 to 99999.
        /// </summary>
        private int _maxRows = 2000;
        /// <summary>
        /// DataView filter fragment rebuilt by UpdateSearchFilter from the three token lists. An
        /// empty value means no text search is applied.
        /// </summary>
        private string _searchFilter = "";
        /// <summary>
        /// Empty means the live PMAgent/Operational channel. A non-empty value is an .evtx path; it
        /// switches GetLogsImpl to file reading and turns off the row cap and auto refresh.
        /// </summary>
        private string logFilePath = "";

        private DataTable logData = new DataTable();
        /// <summary>
        /// Drives periodic reloads every 1000 ms. It is stopped while a reload runs and disposed
        /// and nulled in OnClosing.
        /// </summary>
        private System.Windows.Forms.Timer refreshTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Debounce timer: each keystroke restarts it, so the search text is parsed only after
        /// typing pauses for one second.
        /// </summary>
        private System.Windows.Forms.Timer searchTimer = new System.Windows.Forms.Timer();

        private Regex logRegex = new Regex(@"([\W\w]+?)[ \r\n]*Source: (.+?)[ \r\n]*Module: (.+?)[ \r\n]*Exe: (.+)", System.Text.RegularExpressions.RegexOptions.Compiled);
        /// <summary>
        /// Capturing groups: 1 is an optional colon plus opening bracket, 2 is the hyphenated
        /// 8-4-4-4-12 hex GUID, and 3 is an optional colon plus closing bracket. EvaluateRow parses
        /// group 2 and replaces the whole match, brackets included.
        /// </summary>
        private Regex guidRegex = new Regex("(:?[({]{0,1})(:?[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12})(:?[)}]{0,1})", System.Text.RegularExpressions.RegexOptions.Compiled);
        /// <summary>
        /// Each alternative has one capture group holding a decimal process id. Follow Process
        /// takes the first group that participated, e.g. "Process Start 1234" yields group 1 "1234"
        /// and "ID=88" yields group 4 "88".
        /// </summary>
        private Regex processRegex = new Regex(@"Process (?:Start|End) ([\d]+)|prefiltering for ([\d]+)|(?: = ([\d]+))|(?:ID=([\d]+))|(?:[Pp]rocess[:]? ([\d]+))|(?:Processing for ([\d]+))|(?:Creator ([\d]+))", System.Text.RegularExpressions.RegexOptions.Compiled);
        private Regex missingEventRegex = new Regex(@"^The description for Event ID [\W\w]+ is part of the event:'([\W\w]+)'", System.Text.RegularExpressions.RegexOptions.Compiled);

        /// <summary>
        /// Filled by SearchTimer_Tick from ';'-separated tokens. A '+' prefix goes here (every term
        /// must match), a '-' prefix goes to ExclusionList, and anything else goes to UnionList
        /// (any term may match).
        /// </summary>
        private List<string> IntersectionList = new List<string>();
        private List<string> UnionList = new List<string>();
        private List<string> ExclusionList = new List<string>();

        /// <summary>
        /// Highest EventRecordID read so far. The query asks only for greater ids, so each refresh
        /// reads just the new records. It is reset to 0 when the source switches.
        /// </summary>
        private long lastEventId = 0;
        private readonly ClientItemManager _clientItemManager;
        /// <summary>
        /// Maps item GUID to display name. A null value marks a GUID known to exist but without a
        /// name; GetNameFromCache turns both null and absent into "".
        /// </summary>
        private Dictionary<Guid, string> NameCache = new Dictionary<Guid, string>();

        public LogWindow(IClientItemManagerProvider ciprov)
        {
            // Must run first: the field initializers and everything below use the controls it
            // creates.
            InitializeComponent();

            _clientItemManager = ciprov.ClientItemManager;
            LoadInitialNames();

            // Runs after InitializeComponent because it overrides the designer's check states for
            // Verbose Logging and the Trace filter with the registry value.
            LoadCurrentLogLevel();

            searchTimer.Interval = 1000;
            searchTimer.Tick += new EventHandler(SearchTimer_Tick);
            refreshTimer.Interval = 1000;
            refreshTimer.Tick += new EventHandler(RefreshTimer_Tick);

            logData.Columns.Add("TimeGenerated", typeof(DateTime));
            logData.Columns.Add("EntryType", typeof(string));
            logData.Columns.Add("Message", typeof(string));
            logData.Columns.Add("Source", typeof(string));
            logData.Columns.Add("Module", typeof(string));
            // Default 0 means rows made by NewRow start with no flags. This lets the (int) casts
            // in the handlers read a number instead of DBNull.
            DataColumn clmn = new DataColumn("Metadata", typeof(int));
            clmn.DefaultValue = 0;
            logData.Columns.Add(clmn);

            // Binding generates one grid column per table column. The name lookups below depend on
            // the columns being added before this line.
            dataGrid.DataSource = logData;
            this.ActiveControl = dataGrid;
            // Hidden columns are still read through row.Cells in CellFormatting and
            // CellDoubleClick.
            dataGrid.Columns["EntryType"].Visible = false;
            dataGrid.Columns["Metadata"].Visible = false;
            dataGrid.Columns["TimeGenerated"].DefaultCellStyle.Format = "yyyy-MM-dd HH:mm:ss";
            dataGrid.Columns["TimeGenerated"].Width = 115;
            dataGrid.Columns["Source"].Width = 110;
            dataGrid.Columns["Module"].Width = 115;
            dataGrid.Columns["Message"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // Header-click sorting is disabled; row order comes only from the DataView sort
            // "TimeGenerated DESC" set in UpdateRowFilter.
            foreach (DataGridViewColumn column in dataGrid.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            ConfigureDataGridContextMenu();
            // Stays hidden until the Settings menu is opened with Shift held, see
            // settingsToolStripMenuItem_Click.
            verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Visible = false;
        }

        /// <summary>
        /// Stops both timers before the form goes away so no tick runs against a closing window.
        /// The fields are left null afterwards.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            refreshTimer.Stop();
            refreshTimer.Dispose();
            refreshTimer = null;
            searchTimer.Stop();
            searchTimer.Dispose();
            searchTimer = null;
        }

        /// <summary>
        /// Builds the grid's right-click menu. Every item edits the bound DataRowView's Metadata
        /// flags or reads rows; dataGrid_CellFormatting turns those flags into background colors.
        /// </summary>
        private void ConfigureDataGridContextMenu()
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            ToolStripMenuItem bookmark = new ToolStripMenuItem("Add Bookmark");
            // ORs the bookmark bit onto each visible selected row. Repeating it on an already
            // bookmarked row changes nothing.
            bookmark.Click += (sender, e) =>
            {
                foreach (DataGridViewRow row in dataGrid.SelectedRows)
                {
                    if (row.Visible == true)
                    {
                        (row.DataBoundItem as DataRowView)["Metadata"] = ((int)(row.DataBoundItem as DataRowView)["Metadata"] | ENUM_Bookmarked);
                    }
                }
            };
            ToolStripMenuItem removeBookmark = new ToolStripMenuItem("Remove Bookmark");
            removeBookmark.Click += (sender, e) =>
            {
                foreach (DataGridViewRow row in dataGrid.SelectedRows)
                {
                    if (row.Visible == true)
                    {
                        int metadata = (int)(row.DataBoundItem as DataRowView)["Metadata"];

                        // XOR is applied only after confirming the bit is set, because XOR on an
                        // unset bit would set it instead of clearing it.
                        if ((metadata | ENUM_Bookmarked) == metadata)
                        {
                            (row.DataBoundItem as DataRowView)["Metadata"] = metadata ^ ENUM_Bookmarked;
                        }
                    }
                }
            };

            ToolStripMenuItem nextBookmark = new ToolStripMenuItem("Next Bookmark");
            nextBookmark.Click += (sender, e) =>
            {
                // Scans grid indexes after the first selected row. The view is sorted newest
                // first, so "next" moves toward older entries. It stops at the first visible
                // bookmarked row; if none is found nothing moves. A selected row is assumed.
                for (int i = (dataGrid.SelectedRows[0].Index + 1); i < dataGrid.Rows.Count; i++)
                {
                    var row = dataGrid.Rows[i];
                    int metadata = (int)(row.DataBoundItem as DataRowView)["Metadata"];
                    if (row.Visible == true && (metadata | ENUM_Bookmarked) == metadata)
                    {
                        dataGrid.CurrentCell = dataGrid.Rows[i].Cells[0];
                        return;
                    }
                }
            };
            ToolStripMenuItem prevBookmark = new ToolStripMenuItem("Previous Bookmark");
            prevBookmark.Click += (sender, e) =>
            {
                // Mirror of Next Bookmark, scanning toward index 0, which means toward newer
                // entries.
                for (int i = (dataGrid.SelectedRows[0].Index - 1); i >= 0; i--)
                {
                    var row = dataGrid.Rows[i];
                    int metadata = (int)(row.DataBoundItem as DataRowView)["Metadata"];
                    if (row.Visible == true && (metadata | ENUM_Bookmarked) == metadata)
                    {
                        dataGrid.CurrentCell = dataGrid.Rows[i].Cells[0];
                        return;
                    }
                }
            };

            ToolStripMenuItem followProcess = new ToolStripMenuItem("Follow Process");
            followProcess.Click += (sender, e) =>
            {
                // Acts only when the first selected row is below the top row; the row at index 0
                // does nothing.
                int currentIdx = dataGrid.SelectedRows[0].Index;
                if (currentIdx > 0)
                {
                    DataRowView row = (DataRowView)dataGrid.Rows[currentIdx].DataBoundItem;
                    Match pidMatch = processRegex.Match(row["Message"] as string);
                    if (pidMatch.Success && pidMatch.Groups.Count > 0)
                    {
                        // Falls back to the whole match, then replaces it with the first capture
                        // group that took part. The result is the bare digits, e.g. "Creator 512"
                        // gives "512".
                        string followPid = pidMatch.Groups[0].Value;
                        for (int g = 1; g < pidMatch.Groups.Count; g++)
                        {
                            if (pidMatch.Groups[g].Success)
                            {
                                followPid = pidMatch.Groups[g].Value;
                                break;
                            }
                        }
                        // The doubled braces escape String.Format, so the regex receives \d{0,5}.
                        // For followPid 512 the pattern is [Pp]rocess[\w
                        // ]+?(\d{0,5})[^(]+[^\d]+512\). Group 1 captures up to five digits that
                        // appear before a later "512)".
                        Regex rxParent = new Regex(string.Format("[Pp]rocess[\\w ]+?(\\d{{0,5}})[^(]+[^\\d]+{0}\\)", followPid));
                        System.Collections.ArrayList childFoundList = new System.Collections.ArrayList();
                        //skip forwards in list to close in on the start time of the process of interest
                        foreach (DataGridViewRow dataRow in dataGrid.Rows)
                        {
                            DataRowView drv = dataRow.DataBoundItem as DataRowView;
                            string message = (string)drv["Message"];
                            int metadata = (int)drv["Metadata"];

                            // Rows naming the id as "(PID 512)" or "(Parent = 512)" get
                            // ProcessFollowed and skip the parent test.
                            if (message.Contains("(PID " + followPid + ")") || message.Contains("(Parent = " + followPid + ")"))
                            {
                                drv["Metadata"] = (metadata | ENUM_ProcessFollowed);
                                continue;
                            }
                            MatchCollection matches = rxParent.Matches(message);
                            if (matches.Count > 0 && matches[0].Success)
                            {
                                string parentPid = matches[0].Groups[1].Value;
                                if (!parentPid.Equals(followPid) && !childFoundList.Contains(parentPid))
                                {
                                    // Records followPid itself and marks the row ParentFollowed. A
                                    // non-empty list is what enables the third pass below.
                                    childFoundList.Add(followPid);
                                    drv["Metadata"] = (metadata | ENUM_ParentFollowed);
                                    continue;
                                }
                            }
                        }
                        //mark everything until end of log that is related to this process as followed
                        foreach (DataGridViewRow dataRow in dataGrid.Rows)
                        {
                            DataRowView drv = dataRow.DataBoundItem as DataRowView;
                            string message = (string)drv["Message"];
                            int metadata = (int)drv["Metadata"];
                            // Second pass over all rows. The second pattern is an alternation
                            // whose first branch is the bare id, so any message containing those
                            // digits is marked. For example, id 12 also matches text containing
                            // "2012".
                            if (System.Text.RegularExpressions.Regex.IsMatch(message, "child actions " + followPid))
                            {
                                drv["Metadata"] = (metadata | ENUM_ParentFollowed);
                            }
                            if (System.Text.RegularExpressions.Regex.IsMatch(message, followPid + "|(" + followPid + ")[^(]+\\(PID (?!\\1)"))
                            {
                                drv["Metadata"] = (metadata | ENUM_ParentFollowed);
                            }
                        }
                        if (childFoundList.Count > 0)
                        {
                            // Third pass, only when the first pass recorded something. Rows
                            // containing a listed id between spaces, e.g. " 512 ", end with
                            // ParentFollowed added to the flags read at the top of the row.
                            foreach (DataGridViewRow dataRow in dataGrid.Rows)
                            {
                                DataRowView drv = dataRow.DataBoundItem as DataRowView;
                                string message = (string)drv["Message"];
                                int metadata = (int)drv["Metadata"];
                                for (int i = 0; i < childFoundList.Count; i++)
                                {
                                    if (message.Contains(string.Format(" {0} ", childFoundList[i])))
                                    {
                                        if ((metadata | ENUM_ParentFollowed) == metadata)
                                        {
                                            drv["Metadata"] = (metadata ^ ENUM_ProcessFollowed);
                                        }
                                        drv["Metadata"] = (metadata | ENUM_ParentFollowed);
                                    }
                                }
                            }
                        }
                        // Repaint so CellFormatting reapplies the follow colors to every row.
                        dataGrid.Refresh();
                    }
                }
            };

            ToolStripMenuItem clearFollow = new ToolStripMenuItem("Unfollow All");
            clearFollow.Click += (sender, e) =>
            {
                // Walks every grid row and tests each follow flag against the value read at the
                // top of that row. Bookmark and GUID-resolved bits are left untouched.
                foreach (DataGridViewRow row in dataGrid.Rows)
                {
                    int metadata = (int)(row.DataBoundItem as DataRowView)["Metadata"];
                    if ((metadata | ENUM_ParentFollowed) == metadata)
                    {
                        (row.DataBoundItem as DataRowView)["Metadata"] = metadata ^ ENUM_ParentFollowed;
                    }
                    if ((metadata | ENUM_ProcessFollowed) == metadata)
                    {
                        (row.DataBoundItem as DataRowView)["Metadata"] = metadata ^ ENUM_ProcessFollowed;
                    }
                }
                dataGrid.Refresh();
            };

            ToolStripMenuItem copyToClipboard = new ToolStripMenuItem("Copy to clipboard");
            copyToClipboard.Click += (sender, e) =>
            {
                // Rows come in SelectedRows order, which is not necessarily display order.
                DataGridViewSelectedRowCollection dataGridRows = dataGrid.SelectedRows;

                if (dataGridRows.Count > 0)
                {
                    string textToCopy = "";
                    foreach (DataGridViewRow row in dataGridRows)
                    {
                        DataRowView rowView = (DataRowView)row.DataBoundItem;

                        string header = "";
                        // Agent entries get a header without the module, e.g. "Error | Privilege
                        // Manager Agent | time"; others get "Error | Source (Module) | time".
                        if (rowView["Source"].Equals(@"Privilege Manager Agent"))
                        {
                            header = String.Format("{0} | {1} | {2}", rowView["EntryType"], rowView["Source"], rowView["TimeGenerated"]);
                        }
                        else
                        {
                            header = String.Format("{0} | {1} ({2}) | {3}", rowView["EntryType"], rowView["Source"], rowView["Module"], rowView["TimeGenerated"]);
                        }
                        // The underline matches the header length: "=" plus (length - 2) dashes
                        // plus "=". A 30-character header gets "=" + 28 "-" + "=".
                        int headerLength = header.Length;
                        header += Environment.NewLine;
                        header += "=";
                        for (int i = 0; i < headerLength - 2; i++)
                        {
                            header += "-";
                        }
                        header += "=";
                        header += Environment.NewLine;
                        textToCopy += String.Format("{0}{1}{2}{3}", header, rowView["Message"], Environment.NewLine, Environment.NewLine);
                    }
                    // Trim removes the blank lines appended after the last message.
                    Clipboard.SetText(textToCopy.Trim());
                }
            };
            strip.Items.AddRange(new ToolStripItem[] { followProcess, clearFollow,
                new ToolStripSeparator(), bookmark, removeBookmark, new ToolStripSeparator(),
                nextBookmark, prevBookmark, new ToolStripSeparator(), copyToClipboard });
            dataGrid.ContextMenuStrip = strip;
        }

        /// <summary>
        /// Wraps GetLogsImpl with timing. When a file path is set, it first stops the refresh timer
        /// so a file view is not reloaded periodically.
        /// </summary>
        private void GetLogs()
        {
            if (!String.IsNullOrWhiteSpace(logFilePath) && refreshTimer.Enabled)
            {
                refreshTimer.Stop();
            }
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            int msgCount = GetLogsImpl();
            sw.Stop();
            if (msgCount > 0)
            {
                // The rate is integer milliseconds divided by an integer count, e.g. 250.4 ms for
                // 100 messages prints 2. The msgCount > 0 guard keeps the division from dividing
                // by zero.
                Console.WriteLine(String.Format("Get-Logs took {0:N3}ms to display {1} log messages, rate {2:N3}ms per log entry", sw.Elapsed.TotalMilliseconds, msgCount, (int)sw.Elapsed.TotalMilliseconds / msgCount));
            }
        }

        private int GetLogsImpl()
        {
            // An empty table, after first open, a source switch or Clear, counts as an initial
            // load. Those records are read newest first and each is inserted at index 0, so the
            // live table ends up oldest at index 0.
            bool isInitialLoad = logData.Rows.Count == 0;

            int msgCount = 0;
            // Captured before rows are added so the scroll position can be shifted by the number
            // of new rows afterwards.
            int firstRowIdx = dataGrid.FirstDisplayedScrollingRowIndex;

            IEnumerator<EventData> iEventData;

            // XPath over System/EventRecordID. With lastEventId 0 every record qualifies.
            var logQuery = String.Format("*[System/EventRecordID > {0}]", this.lastEventId);
            var eventLogQuery = new EventLogQuery("PMAgent/Operational", PathType.LogName, logQuery);
            eventLogQuery.ReverseDirection = isInitialLoad;
            if (!String.IsNullOrWhiteSpace(logFilePath))
            {
                // The file query is built fresh and keeps the default forward direction. Display
                // order still comes from the DataView sort.
                eventLogQuery = new EventLogQuery(this.logFilePath, PathType.FilePath, logQuery);
            }

            try
            {
                // Opening a reader on the query checks that the channel or file can be read. On
                // failure the user is warned and the method returns 0 without touching the table.
                using (var elr = new EventLogReader(eventLogQuery))
                {
                    // empty block, just to probe that the log is available
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Agent event log (PMAgent/Operational) is not available.\n"
                    + "If this persists, reinstall the agent.\n\n" + ex.Message,
                                "Event Log Unavailable",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return 0;
            }

            // LogRecordCollection reads every matching record into a list with its own reader
            // before any row is built.
            iEventData = LogRecordCollection(eventLogQuery).GetEnumerator();
            // Suspends table notifications until EndLoadData, so the bulk insert does not update
            // the grid row by row.
            logData.BeginLoadData();
            while (iEventData.MoveNext())
            {
                EventData currentRecord = iEventData.Current;
                DataRow row = logData.NewRow();

                row["TimeGenerated"] = currentRecord.TimeGenerated;
                row["EntryType"] = currentRecord.EntryType;
                // parse log message for new log format: "Source: X Module: Y Exe: Z"
                string logMessage = currentRecord.LogMessage;
                string module = currentRecord.Module;
                string source = currentRecord.Source;
                
                // The offset 9 is the length of both "\nSource: " and "\nModule: ". For
                // "Denied\nSource: Svc\nModule: X.dll\nExe: a.exe" this yields source "Svc",
                // module "X.dll" and message "Denied"; the Exe part is dropped.
                int sourceIdx = logMessage.IndexOf("\nSource: ");
                if (sourceIdx >= 0)
                {
                    var moduleIdx = logMessage.IndexOf("\nModule: ", sourceIdx);
                    var exeIdx = logMessage.IndexOf("\nExe: ", sourceIdx);
                    // Source is replaced only when a Module marker follows it, and module only
                    // when an Exe marker follows Module. The message is cut at the Source marker
                    // in every case.
                    if (moduleIdx > sourceIdx)
                    {
                        source = logMessage.Substring(sourceIdx + 9, moduleIdx - sourceIdx - 9);
                    }
                    if (moduleIdx >= 0 && exeIdx > moduleIdx)
                    {
                        module = logMessage.Substring(moduleIdx + 9, exeIdx - moduleIdx - 9);
                    }
                    logMessage = logMessage.Substring(0, sourceIdx).TrimEnd();
                }
                // Mapped before storing so the "Application Control" entry of the module combo can
                // match on a single value.
                row["Module"] = NormalizeModuleName(module);
                row["Source"] = source;
                GroupCollection grpCltn = guidRegex.Match(currentRecord.LogMessage).Groups;
                if (grpCltn.Count >= 1 && Guid.TryParse(grpCltn[1].Value, out Guid itemGuid))
                {
                    AddUnresolvedToCache(itemGuid);
                }
                row["Message"] = logMessage;
                if (isInitialLoad)
                {
                    logData.Rows.InsertAt(row, 0);
                }
                else
                {
                    logData.Rows.Add(row);
                }

                msgCount += 1;

                // Cull rows if we've reached the maximum
                if (String.IsNullOrWhiteSpace(logFilePath) && logData.Rows.Count > _maxRows)
                {
                    // A reverse initial read has already taken the newest records, and it ends
                    // with _maxRows + 1 rows. The first record read carried the highest id, so
                    // lastEventId is already correct when the loop breaks.
                    if (isInitialLoad)
                    {
                        // Stop loading once we reach the limit
                        break;
                    }
                    // Otherwise, remove the oldest rows
                    for (int i = logData.Rows.Count - _maxRows; i > 0; i--)
                    {
                        logData.Rows.RemoveAt(0);
                    }
                }

                if (currentRecord.EventId > lastEventId)
                {
                    lastEventId = currentRecord.EventId;
                }
            }
            // EndLoadData is followed by UpdateRowFilter to reapply the filter and sort to the new
            // rows and refresh the status counts.
            logData.EndLoadData();
            UpdateRowFilter();

            if (logData.Rows.Count == 0)
            {
                return 0;
            }
            try
            {
                // With Auto Scroll on, the view jumps to index 0, which is the newest entry under
                // the descending sort.
                if (cbAutoScroll.Checked)
                {
                    // Scroll to the bottom
                    dataGrid.FirstDisplayedScrollingRowIndex = 0;
                    dataGrid.CurrentCell = dataGrid.Rows[0].Cells[0];
                }
                else
                {
                    // Attempt to maintain the current scroll location
                    dataGrid.FirstDisplayedScrollingRowIndex = (firstRowIdx + msgCount);
                }
            }
            catch
            {
            }
            return msgCount;
        }

        /// <summary>
        /// Rewrites GUIDs in a row's Message to "'name' (guid)" using NameCache. The GuidResolved
        /// bit is set once the message is known to need no further work, or once at least one GUID
        /// resolved. This matters because the rewritten text still contains the GUID and would
        /// otherwise be expanded again on later passes.
        /// </summary>
        void EvaluateRow(DataGridViewRow row)
        {
            if (row != null)
            {
                var dataRow = row.DataBoundItem as DataRowView;
                try
                {

                    int rowMetadata = (int)(dataRow["Metadata"]);
                    if ((rowMetadata | ENUM_GuidResolved) != rowMetadata)
                    {
                        if (!guidRegex.IsMatch(dataRow["Message"] as string))
                        {
                            // No GUID at all: mark the row so later RowsAdded events skip the
                            // regex.
                            dataRow["Metadata"] = ((int)dataRow["Metadata"] | ENUM_GuidResolved);
                        }
                        else
                        {
                            dataRow["Message"] = guidRegex.Replace((string)dataRow["Message"], delegate (Match matched)
                            {
                                Guid matchedGuid;
                                if (Guid.TryParse(matched.Groups[2].Value, out matchedGuid))
                                {
                                    string name = GetNameFromCache(matchedGuid);
                                    if (!String.IsNullOrWhiteSpace(name))
                                    {
                                        dataRow["Metadata"] = ((int)dataRow["Metadata"] | ENUM_GuidResolved);
                                        return "'" + name + "' (" + matchedGuid.ToString("D") + ")";
                                    }
                                }
                                // Unknown or unnamed GUIDs are returned unchanged. If none
                                // resolve, the bit stays clear and the row is tried again later.
                                return matched.Groups[0].Value;
                            });
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Resolves GUIDs for every row the grid adds, including rows re-created after a filter or
        /// sort change. The single-row and range paths do the same work.
        /// </summary>
        private void dataGrid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            if (e.RowCount == 1)
            {
                EvaluateRow(dataGrid.Rows[e.RowIndex]);
            }
            else
            {
                for (int i = (e.RowIndex); i < (e.RowIndex + e.RowCount); i++)
                {
                    EvaluateRow(dataGrid.Rows[i]);
                }
            }
        }

        private void dataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Styling is per row, so it is done once per row, while the first column is formatted.
            if (e.ColumnIndex > 0)
            {
                return;
            }
            DataGridViewRow row = dataGrid.Rows[e.RowIndex];
            // Information rows keep the current fore color. Error, Warning and Trace match the
            // strings LogRecordCollection assigns.
            switch (row.Cells["EntryType"].Value as string)
            {
                case @"Error":
                    row.DefaultCellStyle.ForeColor = Color.Red;
                    break;
                case @"Warning":
                    row.DefaultCellStyle.ForeColor = Color.Blue;
                    break;
                case @"Trace":
                    row.DefaultCellStyle.ForeColor = Color.Gray;
                    break;
            }
            int rowMetadata = (int)(row.Cells["Metadata"].Value);
            // White only when there are no flags or only GuidResolved, e.g. 0x8. This resets the
            // color after a bookmark or follow flag is removed.
            if (rowMetadata == 0 || (rowMetadata & ENUM_GuidResolved) == rowMetadata)
            {
                row.DefaultCellStyle.BackColor = Color.White;
            }
            try
            {
                // Precedence is bookmark (cyan), then ProcessFollowed (gold), then ParentFollowed
                // (salmon). For example, 0x9 shows cyan and 0x6 shows gold.
                if ((rowMetadata | ENUM_Bookmarked) == rowMetadata)
                {
                    row.DefaultCellStyle.BackColor = Color.Cyan;
                }
                else if ((rowMetadata | ENUM_ProcessFollowed) == rowMetadata)
                {
                    row.DefaultCellStyle.BackColor = Color.Gold;
                }
                else if ((rowMetadata | ENUM_ParentFollowed) == rowMetadata)
                {
                    row.DefaultCellStyle.BackColor = Color.DarkSalmon;
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads LoggingSeverity from the agent's HKLM key. A value of 255 checks Verbose Logging
        /// and the Trace filter; any other integer unchecks both. A missing key or value leaves the
        /// designer defaults, and errors are logged as warnings.
        /// </summary>
        private void LoadCurrentLogLevel()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Elderen\Agent", false))
                {
                    if (key != null)
                    {
                        object currentLogLevel = key.GetValue("LoggingSeverity");

                        if (currentLogLevel != null)
                        {
                            if (int.TryParse(currentLogLevel.ToString(), out int level))
                            {
                                if (level == 255)
                                {
                                    verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Checked = true;
                                    cbFilterTrace.Checked = true;
                                }
                                else
                                {
                                    verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Checked = false;
                                    cbFilterTrace.Checked = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e, TraceEventType.Warning, "Failed to lookup logging level.");
            }
        }

        /// <summary>
        /// Only administrators proceed. The menu check and the Trace filter flip at once, and a
        /// background task writes 255 (trace) or 7 to LoggingSeverity, then restarts the
        /// ElderenACSvc service. The task stops the service, waits for Stopped, pauses 4 seconds
        /// and starts it. Failures are only logged, so the menu keeps its new state.
        /// </summary>
        private void verboseLoggingRequiresAdministratorRightsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Checked = !verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Checked;
                    cbFilterTrace.Checked = verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Checked;
                    Task updateTask = new Task(() =>
                    {
                        try
                        {
                            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Elderen\Agent", true))
                            {
                                // set the LoggingSeverity to 255 for verbose (trace) logging (or 7 for info)
                                if (verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Checked)
                                {
                                    key.SetValue("LoggingSeverity", 255);
                                }
                                else
                                {
                                    key.SetValue("LoggingSeverity", 7);
                                }
                            }
                            ServiceController service = new ServiceController("ElderenACSvc");
                            service.Stop();
                            service.WaitForStatus(ServiceControllerStatus.Stopped);
                            Thread.Sleep(4000);
                            service.Start();
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex, "Failed to set logging level.");
                        }
                    });
                    updateTask.Start();
                }
                else
                {
                    MessageBox.Show("You do not have administrator rights. Please launch the Agent Utility via Run as Administrator.");
                }
            }

        }

        /// <summary>
        /// Callers set logFilePath before calling this, because GetLogsImpl picks the source from
        /// that field. Clearing rows and resetting lastEventId makes the next read an initial load
        /// of the new source.
        /// </summary>
        private void switchToLocalLog(bool isLocal)
        {
            this.localZendedexLogToolStripMenuItem.Checked = isLocal;
            this.fileToolStripMenuItem.Checked = !isLocal;

            this.logData.Rows.Clear();
            this.dataGrid.Refresh();
            lastEventId = 0;
            GetLogs();
            // The timer restarts only for the live log with Auto Update checked; a file view stays
            // static.
            if (isLocal && autoUpdateToolStripMenuItem.Checked)
            {
                refreshTimer.Start();
            }
        }

        private void localZendedexLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.logFilePath = "";
            switchToLocalLog(true);
        }

        private void fileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog leaves the current source and rows as they are.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            fileDialog.Filter = "Event File (*.evtx)|*.evtx";
            fileDialog.DefaultExt = "evtx";
            fileDialog.AddExtension = true;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                this.logFilePath = fileDialog.FileName;
                switchToLocalLog(false);
            }
        }

        /// <summary>
        /// lastEventId is not reset, so after clearing, the next refresh loads only records newer
        /// than those already seen.
        /// </summary>
        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clear all rows
            if (logData.Rows.Count > 0)
            {
                logData.Rows.Clear();
            }
        }

        private void maximumRowCountToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int newMaxRows;
            // Cancel returns an empty string, which fails TryParse and leaves the cap unchanged.
            // The new cap is enforced only when a later load adds a row past it.
            string s = Microsoft.VisualBasic.Interaction.InputBox(
                "Enter the maximum number of log messages to display",
                @"Privilege Manager Agent Log Viewer", string.Format("{0}", _maxRows), -1, -1);
            if (int.TryParse(s, out newMaxRows))
            {
                if (newMaxRows > 0 && newMaxRows < 100000)
                {
                    _maxRows = newMaxRows;
                }
            }
        }

        /// <summary>
        /// Stops the timer first so toggling off cannot leave it running. Turning auto update on is
        /// refused, and unchecked again, while a file is open.
        /// </summary>
        private void autoUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            refreshTimer.Stop();
            autoUpdateToolStripMenuItem.Checked = !autoUpdateToolStripMenuItem.Checked;
            if (autoUpdateToolStripMenuItem.Checked)
            {
                if (!String.IsNullOrWhiteSpace(logFilePath))
                {
                    autoUpdateToolStripMenuItem.Checked = false;
                    return;
                }
                refreshTimer.Start();
            }
        }

        private void cbAutoScroll_Click(object sender, EventArgs e)
        {
            // Index 0 is the newest row under the descending sort.
            if (cbAutoScroll.Checked && dataGrid.Rows.Count > 0)
            {
                dataGrid.FirstDisplayedScrollingRowIndex = 0;
                dataGrid.CurrentCell = dataGrid.Rows[0].Cells[0];
            }
        }

        private void dataGrid_Click(object sender, System.EventArgs e)
        {
            // Any click in the grid turns Auto Scroll off, so later refreshes keep the user's
            // position instead of jumping to the top.
            if (cbAutoScroll.Checked)
                cbAutoScroll.Checked = false;
        }

        /// <summary>
        /// The timer is stopped during the load so ticks cannot pile up behind a slow read, then
        /// restarted.
        /// </summary>
        private void RefreshTimer_Tick(object sender, System.EventArgs e)
        {
            refreshTimer.Stop();
            GetLogs();
            refreshTimer.Start();
        }

        private void LogWindow_Load(object sender, System.EventArgs e)
        {
            // Performs the first load as soon as the form loads and starts the periodic refresh.
            RefreshTimer_Tick(sender, e);
        }

        /// <summary>
        /// Opens a modeless 800x400 viewer holding the message in a monospaced text box. The Close
        /// button is centered 10 px above the bottom and bound as CancelButton, so Escape also
        /// hides the window.
        /// </summary>
        void CreateLogMessageWindow(String message)
        {
            Form logMessageForm = new Form();
            logMessageForm.Width = 800;
            logMessageForm.Height = 400;
            logMessageForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            logMessageForm.StartPosition = FormStartPosition.CenterScreen;
            logMessageForm.MaximizeBox = false;
            logMessageForm.MinimizeBox = false;
            logMessageForm.SizeGripStyle = SizeGripStyle.Show;
            logMessageForm.Text = @"Log Message Viewer";
            logMessageForm.Visible = true;

            // Create close button
            Button btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.Click += (sender, e) =>
            {
                logMessageForm.Visible = false;
                logMessageForm = null;
            };
            btnClose.Anchor = AnchorStyles.Bottom;
            btnClose.Width = 80;
            btnClose.Height = 25;
            btnClose.Top = logMessageForm.ClientSize.Height - (btnClose.Height + 10);
            // Centers the button horizontally, e.g. an 800-wide client area gives Left = 400 - 40.
            btnClose.Left = logMessageForm.ClientSize.Width / 2 - (btnClose.Width / 2);
            logMessageForm.Controls.Add(btnClose);
            logMessageForm.CancelButton = btnClose;

            // Create log message body
            RichTextBox tbGridData = new RichTextBox();
            // Fills the space above the button, leaving a margin of 10 px on each side.
            tbGridData.Height = logMessageForm.ClientSize.Height - btnClose.Height - 30;
            tbGridData.Width = logMessageForm.ClientSize.Width - 20;
            tbGridData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbGridData.Top = 10;
            tbGridData.Left = (logMessageForm.ClientSize.Width - tbGridData.Width) / 2;
            tbGridData.Font = new System.Drawing.Font(@"Courier New", 9);
            tbGridData.Text = message;

            logMessageForm.Controls.Add(tbGridData);
        }

        private void dataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the header row: a double-click there fits the column width instead of
            // opening a viewer.
            if (e.RowIndex == -1)
            {
                dataGrid.AutoResizeColumn(e.ColumnIndex);
                return;
            }
            DataGridViewRow row = dataGrid.Rows[e.RowIndex];
            if (row != null)
            {
                object logTime = row.Cells["TimeGenerated"].Value;
                object module = row.Cells["Module"].Value;
                object source = row.Cells["Source"].Value;
                object entryType = row.Cells["EntryType"].Value;
                object dataMessage = row.Cells["Message"].Value;
                // Tabs line up the labels in the Courier New text box; the hidden EntryType column
                // supplies the severity.
                CreateLogMessageWindow(String.Format("Time:\t\t{0}\nModule:\t{1}\nSource:\t{2}\nSeverity:\t{3}\n\n{4}", logTime, module, source, entryType, dataMessage));
            }
        }

        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ExportLogsHelper creates the dialog and does the export. The export runs on a
            // background task so the form stays responsive.
            SaveFileDialog sfd = ExportLogsHelper.CreateSaveDialog();

            DialogResult res = sfd.ShowDialog();

            if (res == DialogResult.OK)
            {
                Task exportTask = new Task(() =>
                {
                    ExportLogsHelper.ExportLogs(sfd.FileName, res);
                });

                exportTask.Start();
            }
        }

        /// <summary>
        /// Case-insensitive prefix or exact-name matches are grouped under "Application Control";
        /// any other module name passes through unchanged.
        /// </summary>
        static string NormalizeModuleName(string module)
        {
            if (module.StartsWith("ElderenAC", StringComparison.OrdinalIgnoreCase) ||
                module.StartsWith("AltirisAC", StringComparison.OrdinalIgnoreCase) ||
                module.StartsWith("ElderenAcAp", StringComparison.OrdinalIgnoreCase) ||
                module.StartsWith("ElderenUserNotify", StringComparison.OrdinalIgnoreCase) ||
                module.Equals("COMElevateHost.exe", StringComparison.OrdinalIgnoreCase) ||
                module.Equals("MSIElevateHost.exe", StringComparison.OrdinalIgnoreCase) )
            {
                return "Application Control";
            }
            return module;
        }

        private void UpdateRowFilter()
        {
            // "1 <> 1" is a false seed so each checked severity can be appended as " OR ...". The
            // Replace below strips the seed and the first OR. With Error and Trace checked the
            // result is "EntryType = 'Error' OR EntryType = 'Trace'". With none checked it stays
            // "1 <> 1" and matches no rows.
            string filter = "1 <> 1";
            if (cbFilterError.Checked)
                filter = filter + " OR EntryType = 'Error'";
            if (cbFilterWarning.Checked)
                filter = filter + " OR EntryType = 'Warning'";
            if (cbFilterInfo.Checked)
                filter = filter + " OR EntryType = 'Information'";
            if (cbFilterTrace.Checked)
                filter = filter + " OR EntryType = 'Trace'";

            filter = filter.Replace("1 <> 1 OR ", "");
            // "[All]" adds no module clause; only the other two entries restrict Module.
            if (cbModules.Text.Equals("Agent"))
            {
                filter = "(" + filter + ") AND Module='Agent'";
            }
            else if (cbModules.Text.Equals("Application Control"))
            {
                filter = "(" + filter + ") AND Module='" + cbModules.Text + @"'";
            }

            // Search clauses are rebuilt from the token lists on every call, so those lists are
            // the source of truth for the text search.
            UpdateSearchFilter();
            if (!String.IsNullOrWhiteSpace(this._searchFilter))
            {
                filter = "(" + this._searchFilter + ") AND (" + filter + ")";
            }

            try
            {
                // The escaping is applied to the whole expression. If the DataView rejects it, the
                // filter is cleared and all rows show.
                logData.DefaultView.RowFilter = EscapeLikeValue(filter);
            }
            catch (Exception)
            {
                logData.DefaultView.RowFilter = string.Empty;
            }
            if (logData.DefaultView.Sort != "TimeGenerated DESC")
            {
                logData.DefaultView.Sort = "TimeGenerated DESC";
            }
            string refreshStatus = String.IsNullOrWhiteSpace(logFilePath) ? String.Format("Refresh: {0} secs", refreshTimer.Interval / 1000) : "Reading: " + logFilePath;
            // Status shows visible grid rows over total table rows, e.g. "Refresh: 1 secs - Number
            // of events: 120 / 2000".
            lblStatus.Text = String.Format("{0} - Number of events: {1} / {2}", refreshStatus, dataGrid.Rows.GetRowCount(DataGridViewElementStates.Visible), logData.Rows.Count);
        }

        private void tbFilter_TextChanged(object sender, System.EventArgs e)
        {
            searchTimer.Stop();
            searchTimer.Start();
        }

        private string EscapeLikeValue(string value)
        {
            // Wraps '[' in brackets so it is literal in LIKE, e.g. "a[b" becomes "a[[]b".
            return value.Replace("[", "[[]");
        }

        private static string EscapeQuotes(string value)
        {
            // Doubles single quotes so a token stays inside its string literal, e.g. it's becomes
            // it''s.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// One-shot: the timer is stopped, then the text is split on ';' with no trimming, so "
        /// svc" keeps its leading space. Empty tokens, as in "a;;b", are skipped.
        /// "+error;-timeout;svc;app" gives intersection [error], exclusion [timeout] and union
        /// [svc, app].
        /// </summary>
        void SearchTimer_Tick(object sender, System.EventArgs e)
        {
            searchTimer.Stop();

            _searchFilter = "";
            IntersectionList.Clear();
            UnionList.Clear();
            ExclusionList.Clear();
            if (String.IsNullOrWhiteSpace(tbFilter.Text))
            {
                UpdateRowFilter();
                return;
            }
            foreach (string token in tbFilter.Text.Split(new[] { ';' }))
            {
                if (!String.IsNullOrEmpty(token))
                {
                    switch (token[0])
                    {
                        case '+':
                            IntersectionList.Add(token.Substring(1));
                            break;
                        case '-':
                            ExclusionList.Add(token.Substring(1));
                            break;
                        default:
                            UnionList.Add(token);
                            break;
                    }
                }
            }

            UpdateRowFilter();
        }

        /// <summary>
        /// Each term matches when Message or Source contains it. The result is (all '+' terms) AND
        /// (any plain term) AND (no '-' term). For the example above it is "((error)) AND (svc OR
        /// app) AND (not timeout)", written as LIKE '%...%' clauses.
        /// </summary>
        private void UpdateSearchFilter()
        {
            _searchFilter = "";
            if (IntersectionList.Count > 0)
            {
                List<String> tokens = new List<String>();
                foreach (string token in IntersectionList)
                {
                    string escaped = EscapeQuotes(token);
                    tokens.Add("(Message Like '%" + escaped + "%' OR Source Like '%" + escaped + "%')");
                }
                _searchFilter = String.Join(" AND ", tokens);
            }
            if (UnionList.Count > 0)
            {
                List<String> tokens = new List<String>();
                foreach (string token in UnionList)
                {
                    string escaped = EscapeQuotes(token);
                    tokens.Add("(Message Like '%" + escaped + "%' OR Source Like '%" + escaped + "%')");
                }
                string filter = String.Join(" OR ", tokens);
                if (String.IsNullOrWhiteSpace(this._searchFilter))
                {
                    this._searchFilter = filter;
                }
                else
                {
                    this._searchFilter = "(" + this._searchFilter + ") AND (" + filter + ")";
                }
            }
            if (ExclusionList.Count > 0)
            {
                List<String> tokens = new List<String>();
                foreach (string token in ExclusionList)
                {
                    string escaped = EscapeQuotes(token);
                    tokens.Add("(Message NOT Like '%" + escaped + "%' AND Source NOT Like '%" + escaped + "%')");
                }
                string filter = String.Join(" AND ", tokens);
                if (String.IsNullOrWhiteSpace(this._searchFilter))
                {
                    this._searchFilter = filter;
                }
                else
                {
                    this._searchFilter = "(" + this._searchFilter + ") AND (" + filter + ")";
                }
            }
        }

        private void cbModules_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateRowFilter();
        }

        private void cbFilterTrace_Click(object sender, System.EventArgs e)
        {
            UpdateRowFilter();
        }

        private void cbFilterInfo_Click(object sender, System.EventArgs e)
        {
            UpdateRowFilter();
        }

        private void cbFilterWarning_Click(object sender, System.EventArgs e)
        {
            UpdateRowFilter();
        }

        private void cbFilterError_Click(object sender, System.EventArgs e)
        {
            UpdateRowFilter();
        }

        /// <summary>
        /// Overwrites any existing entry, including a null placeholder.
        /// </summary>
        private void AddNameToCache(Guid itemId, string name)
        {
            (this.NameCache)[itemId] = name; 
        }

        private void AddUnresolvedToCache(Guid itemId)
        {
            // Adds a null placeholder only when the GUID is absent, so a known name is never
            // erased.
            if (!(this.NameCache).ContainsKey(itemId))
            {
                (this.NameCache)[itemId] = null;
            }
        }

        /// <summary>
        /// Returns "" for absent, null or whitespace names; EvaluateRow treats "" as unresolved.
        /// </summary>
        private string GetNameFromCache(Guid itemId)
        {
            if ((this.NameCache).ContainsKey(itemId))
            {
                string name = (this.NameCache)[itemId];
                if (!String.IsNullOrWhiteSpace(name))
                {
                    return name;
                }
            }
            return "";
        }

        /// <summary>
        /// Seeds NameCache from client items. Column 0 is read as the GUID, and column 6 as XML
        /// whose root element has a child with local name Name. Rows with column 5 null or empty
        /// XML are skipped. Any exception stops the load, keeps the names already added and is
        /// logged as a warning.
        /// </summary>
        void LoadInitialNames()
        {
            try
            {
                ClientItemDatabase _clientItemDatabase = new ClientItemDatabase(_clientItemManager.GetDatabaseLocation());
                using (ClientItemDatabaseConnection _clientItemDbConnection = _clientItemDatabase.GetConnection())
                {
                    using (SQLiteDataReader reader = _clientItemDatabase.GetClientItems(_clientItemDbConnection))
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(5))
                            {
                                Guid itemId = reader.GetGuid(0);
                                string xmlDetails = reader.IsDBNull(6) ? "" : reader.GetString(6);
                                if (string.IsNullOrEmpty(xmlDetails))
                                {
                                    continue;
                                }
                                XmlDocument xmlDoc = new XmlDocument();
                                xmlDoc.LoadXml(xmlDetails);
                                // local-name() ignores XML namespaces, so the Name element is
                                // found whatever namespace the details use.
                                string name = xmlDoc.SelectSingleNode("/*/*[local-name() = 'Name']").InnerText;
                                AddNameToCache(itemId, name); 
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, TraceEventType.Warning, @"Unable to load names from client items database. Expected for new installs. ");
            }
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Visible = false;
            // Equality means Shift must be the only modifier held; Ctrl+Shift does not reveal the
            // item.
            if (Control.ModifierKeys == Keys.Shift)
            {
                verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Visible = true;
            }
        }

        /// <summary>
        /// Plain carrier from LogRecordCollection to GetLogsImpl. EventId holds the record's
        /// RecordId, the value compared with lastEventId, not the event's own id.
        /// </summary>
        private class EventData
        {
            public long EventId { get; set; }
            public DateTime? TimeGenerated { get; set; }
            public string Source { get; set; }
            public string Module { get; set; }
            public string EntryType { get; set; }
            public string LogMessage { get; set; }
        }

        /// <summary>
        /// Reads every record matching the query into a list, so the reader is disposed before the
        /// caller builds rows. Records with no properties are skipped. Those with four or more
        /// properties take message, source and module from properties 0, 1 and 2. Those with fewer
        /// use the formatted description and the provider name.
        /// </summary>
        private static IEnumerable<EventData> LogRecordCollection(EventLogQuery elQuery)
        {
            List<EventData> events = new List<EventData>();
            EventLogRecord record;
            using (var reader = new EventLogReader(elQuery))
            {
                while ((record = (EventLogRecord)reader.ReadEvent()) != null)
                {
                    if (record != null && record.Properties.Count > 0)
                    {
                        long eventId = 0;
                        if (record.RecordId.HasValue)
                        {
                            eventId = record.RecordId.Value;
                        }
                        string module = "";
                        string source = "Agent";
                        string entryType = "";
                        string logMessage = "";
                        if (record.Properties.Count >= 4)
                        {
                            // Null property values fall back to "", "Agent" and the provider name
                            // respectively.
                            logMessage = record.Properties[0].Value?.ToString() ?? "";
                            source = record.Properties[1].Value?.ToString() ?? "Agent";
                            module = record.Properties[2].Value?.ToString() ?? record.ProviderName;
                        }
                        else
                        {
                            logMessage = record.FormatDescription();
                            if (String.IsNullOrWhiteSpace(logMessage))
                            {
                                if (record.Properties.Count > 0)
                                {
                                    logMessage = record.Properties[0].Value.ToString();
                                }
                                else
                                {
                                    // Skip this event as it has no description
                                    Console.WriteLine("Found unknown event, skipping");
                                    continue;
                                }
                            }
                            module = record.ProviderName;
                        }
                        DateTime? timeGenerated = record.TimeCreated;
                        if (record.Level.HasValue)
                        {
                            // Critical and Error both become "Error" and Verbose becomes "Trace".
                            // Informational and any other level become "Information". These exact
                            // strings are what UpdateRowFilter and CellFormatting compare against.
                            switch ((StandardEventLevel)record.Level.Value)
                            {
                                case StandardEventLevel.Critical: entryType = "Error"; break;
                                case StandardEventLevel.Error: entryType = "Error"; break;
                                case StandardEventLevel.Warning: entryType = "Warning"; break;
                                case StandardEventLevel.Verbose: entryType = "Trace"; break;
                                default: entryType = "Information"; break;
                            }
                        }
                        else
                        {
                            // Unknown event level, so default to Information
                            entryType = "Information";
                        }
                        events.Add(new EventData
                        {
                            EventId = eventId,
                            Module = module,
                            Source = source,
                            EntryType = entryType,
                            LogMessage = logMessage,
                            TimeGenerated = timeGenerated,
                        });
                    }
                }
            }
            return events;
        }

        /// <summary>
        /// Disposes designer components, if any, then lets the base form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and event wiring. It sets the defaults the rest of the code reads:
        /// Error, Warning and Information checked, Trace unchecked, Auto Scroll, Auto Update and
        /// Local Agent Log checked, and a read-only full-row-select grid.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle headerCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogWindow));
            this.lblModules = new System.Windows.Forms.Label();
            this.cbModules = new System.Windows.Forms.ComboBox();
            this.lblFilter = new System.Windows.Forms.Label();
            this.tbFilter = new System.Windows.Forms.TextBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.cbAutoScroll = new System.Windows.Forms.CheckBox();
            this.cbFilterError = new System.Windows.Forms.CheckBox();
            this.cbFilterWarning = new System.Windows.Forms.CheckBox();
            this.cbFilterInfo = new System.Windows.Forms.CheckBox();
            this.cbFilterTrace = new System.Windows.Forms.CheckBox();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.logsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.localZendedexLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.maximumRowCountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.verboseLoggingRequiresAdministratorRightsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblModules
            // 
            this.lblModules.AutoSize = true;
            this.lblModules.Location = new System.Drawing.Point(13, 33);
            this.lblModules.Name = "lblModules";
            this.lblModules.Size = new System.Drawing.Size(50, 13);
            this.lblModules.TabIndex = 0;
            this.lblModules.Text = "Modules:";
            // 
            // cbModules
            // 
            this.cbModules.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModules.FormattingEnabled = true;
            this.cbModules.Items.AddRange(new object[] {
            "[All]",
            "Agent",
            "Application Control"});
            this.cbModules.Location = new System.Drawing.Point(63, 29);
            this.cbModules.Name = "cbModules";
            this.cbModules.Size = new System.Drawing.Size(110, 21);
            this.cbModules.TabIndex = 1;
            this.cbModules.SelectedIndexChanged += new System.EventHandler(this.cbModules_SelectedIndexChanged);
            // 
            // lblFilter
            // 
            this.lblFilter.AutoSize = true;
            this.lblFilter.Location = new System.Drawing.Point(180, 32);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new System.Drawing.Size(32, 13);
            this.lblFilter.TabIndex = 2;
            this.lblFilter.Text = "Filter:";
            // 
            // tbFilter
            // 
            this.tbFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFilter.Location = new System.Drawing.Point(220, 30);
            this.tbFilter.Name = "tbFilter";
            this.tbFilter.Size = new System.Drawing.Size(430, 20);
            this.tbFilter.TabIndex = 3;
            this.tbFilter.TextChanged += new System.EventHandler(this.tbFilter_TextChanged);
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblStatus.Location = new System.Drawing.Point(12, 637);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(650, 15);
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "Status Text";
            // 
            // cbAutoScroll
            // 
            this.cbAutoScroll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cbAutoScroll.AutoSize = true;
            this.cbAutoScroll.Checked = true;
            this.cbAutoScroll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAutoScroll.Location = new System.Drawing.Point(869, 633);
            this.cbAutoScroll.Name = "cbAutoScroll";
            this.cbAutoScroll.Size = new System.Drawing.Size(77, 17);
            this.cbAutoScroll.TabIndex = 5;
            this.cbAutoScroll.Text = "Auto Scroll";
            this.cbAutoScroll.UseVisualStyleBackColor = true;
            this.cbAutoScroll.Click += new System.EventHandler(this.cbAutoScroll_Click);
            // 
            // cbFilterError
            // 
            this.cbFilterError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFilterError.AutoSize = true;
            this.cbFilterError.Checked = true;
            this.cbFilterError.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbFilterError.ForeColor = System.Drawing.Color.Red;
            this.cbFilterError.Location = new System.Drawing.Point(657, 33);
            this.cbFilterError.Name = "cbFilterError";
            this.cbFilterError.Size = new System.Drawing.Size(48, 17);
            this.cbFilterError.TabIndex = 6;
            this.cbFilterError.Text = "Error";
            this.cbFilterError.UseVisualStyleBackColor = true;
            this.cbFilterError.Click += new System.EventHandler(this.cbFilterError_Click);
            // 
            // cbFilterWarning
            // 
            this.cbFilterWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFilterWarning.AutoSize = true;
            this.cbFilterWarning.Checked = true;
            this.cbFilterWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbFilterWarning.ForeColor = System.Drawing.Color.Blue;
            this.cbFilterWarning.Location = new System.Drawing.Point(711, 33);
            this.cbFilterWarning.Name = "cbFilterWarning";
            this.cbFilterWarning.Size = new System.Drawing.Size(66, 17);
            this.cbFilterWarning.TabIndex = 7;
            this.cbFilterWarning.Text = "Warning";
            this.cbFilterWarning.UseVisualStyleBackColor = true;
            this.cbFilterWarning.Click += new System.EventHandler(this.cbFilterWarning_Click);
            // 
            // cbFilterInfo
            // 
            this.cbFilterInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFilterInfo.AutoSize = true;
            this.cbFilterInfo.Checked = true;
            this.cbFilterInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbFilterInfo.Location = new System.Drawing.Point(783, 33);
            this.cbFilterInfo.Name = "cbFilterInfo";
            this.cbFilterInfo.Size = new System.Drawing.Size(78, 17);
            this.cbFilterInfo.TabIndex = 8;
            this.cbFilterInfo.Text = "Information";
            this.cbFilterInfo.UseVisualStyleBackColor = true;
            this.cbFilterInfo.Click += new System.EventHandler(this.cbFilterInfo_Click);
            // 
            // cbFilterTrace
            // 
            this.cbFilterTrace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFilterTrace.AutoSize = true;
            this.cbFilterTrace.ForeColor = System.Drawing.Color.Gray;
            this.cbFilterTrace.Location = new System.Drawing.Point(867, 33);
            this.cbFilterTrace.Name = "cbFilterTrace";
            this.cbFilterTrace.Size = new System.Drawing.Size(54, 17);
            this.cbFilterTrace.TabIndex = 9;
            this.cbFilterTrace.Text = "Trace";
            this.cbFilterTrace.UseVisualStyleBackColor = true;
            this.cbFilterTrace.Click += new System.EventHandler(this.cbFilterTrace_Click);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToResizeRows = false;
            this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            headerCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            headerCellStyle.BackColor = System.Drawing.Color.LightGray;
            headerCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            headerCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGrid.ColumnHeadersDefaultCellStyle = headerCellStyle;
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid.Location = new System.Drawing.Point(12, 56);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.RowTemplate.Height = 17;
            this.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGrid.Size = new System.Drawing.Size(940, 571);
            this.dataGrid.TabIndex = 10;
            this.dataGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellDoubleClick);
            this.dataGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGrid_CellFormatting);
            this.dataGrid.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGrid_RowsAdded);
            this.dataGrid.Click += new System.EventHandler(this.dataGrid_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logsToolStripMenuItem,
            this.settingsToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(964, 24);
            this.menuStrip1.TabIndex = 11;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // logsToolStripMenuItem
            // 
            this.logsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.toolStripSeparator1,
            this.clearToolStripMenuItem});
            this.logsToolStripMenuItem.Name = "logsToolStripMenuItem";
            this.logsToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.logsToolStripMenuItem.Text = "Logs";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.localZendedexLogToolStripMenuItem,
            this.fileToolStripMenuItem});
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.openToolStripMenuItem.Text = "Open";
            // 
            // localZendedexLogToolStripMenuItem
            // 
            this.localZendedexLogToolStripMenuItem.Checked = true;
            this.localZendedexLogToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.localZendedexLogToolStripMenuItem.Name = "localZendedexLogToolStripMenuItem";
            this.localZendedexLogToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.localZendedexLogToolStripMenuItem.Text = "Local Agent Log";
            this.localZendedexLogToolStripMenuItem.Click += new System.EventHandler(this.localZendedexLogToolStripMenuItem_Click);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.fileToolStripMenuItem.Text = "File";
            this.fileToolStripMenuItem.Click += new System.EventHandler(this.fileToolStripMenuItem_Click);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.exportToolStripMenuItem.Text = "Export";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(104, 6);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.clearToolStripMenuItem.Text = "Clear";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.autoUpdateToolStripMenuItem,
            this.maximumRowCountToolStripMenuItem,
            this.toolStripSeparator2,
            this.verboseLoggingRequiresAdministratorRightsToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.settingsToolStripMenuItem.Text = "Settings";
            // 
            // autoUpdateToolStripMenuItem
            // 
            this.autoUpdateToolStripMenuItem.Checked = true;
            this.autoUpdateToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoUpdateToolStripMenuItem.Name = "autoUpdateToolStripMenuItem";
            this.autoUpdateToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.autoUpdateToolStripMenuItem.Text = "Auto Update";
            this.autoUpdateToolStripMenuItem.Click += new System.EventHandler(this.autoUpdateToolStripMenuItem_Click);
            // 
            // maximumRowCountToolStripMenuItem
            // 
            this.maximumRowCountToolStripMenuItem.Name = "maximumRowCountToolStripMenuItem";
            this.maximumRowCountToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.maximumRowCountToolStripMenuItem.Text = "Maximum Row Count";
            this.maximumRowCountToolStripMenuItem.Click += new System.EventHandler(this.maximumRowCountToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(187, 6);
            // 
            // verboseLoggingRequiresAdministratorRightsToolStripMenuItem
            // 
            this.verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Name = "verboseLoggingRequiresAdministratorRightsToolStripMenuItem";
            this.verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Text = "Verbose Logging";
            this.verboseLoggingRequiresAdministratorRightsToolStripMenuItem.Click += new System.EventHandler(this.verboseLoggingRequiresAdministratorRightsToolStripMenuItem_Click);
            // 
            // LogWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(964, 661);
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this.cbFilterTrace);
            this.Controls.Add(this.cbFilterInfo);
            this.Controls.Add(this.cbFilterWarning);
            this.Controls.Add(this.cbFilterError);
            this.Controls.Add(this.cbAutoScroll);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.tbFilter);
            this.Controls.Add(this.lblFilter);
            this.Controls.Add(this.cbModules);
            this.Controls.Add(this.lblModules);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(800, 250);
            this.Name = "LogWindow";
            this.Text = "Privilege Manager Agent Log Viewer";
            this.Load += new System.EventHandler(this.LogWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
