/*
 * Lists installed programs from the uninstall registry keys, and optionally from store apps, and
 * runs their uninstall, modify or repair commands. A one-second timer, started in the constructor
 * and restarted on every search keystroke, calls GetProductList. GetProductList rebuilds
 * productTable through GetProductDataTable and AddProductsFromKey, picks icons in
 * GenerateImageList, then filters the rows into ListViewItems, each tagged with its row's
 * generated Identifier. GetSelectedRow maps the selection back to a row for RenderActionButtons
 * and the OnClick methods, so productTable must be built before any of them run. Each action waits
 * for its process while pumping messages, then reloads the whole list.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using SyraTec.Helpers;

namespace SyraTec
{
    public partial class AddRemove : Form
    {
        #region properties
        /// <summary>
        /// Assigned first in the constructor, because SetupEnvironment logs through it.
        /// </summary>
        private ILogger _logger { get; set; }
        /// <summary>
        /// Replaced on every GetProductList call. List items refer back to its rows only through
        /// the Identifier text stored in each item's Tag.
        /// </summary>
        private DataTable productTable;
        /// <summary>
        /// Matches a 36-character hyphenated GUID. It allows one optional leading brace or
        /// parenthesis and one optional trailing one, each checked on its own. It marks key names
        /// that can be passed to msiexec as product codes.
        /// </summary>
        private Regex guidRegex = new Regex("^(:?[({]{0,1})(:?[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12})(:?[)}]{0,1})$", RegexOptions.Compiled);
        /// <summary>
        /// Works as a one-shot delay: its Tick handler stops it before loading, and every search
        /// keystroke restarts it.
        /// </summary>
        private System.Windows.Forms.Timer searchTimer;
        /// <summary>
        /// Sort state shared by the column-click handler and SortListView; a reload reapplies it.
        /// </summary>
        private bool lastColumnAscending = true;
        /// <summary>
        /// Index into the five list columns; 0 is Name.
        /// </summary>
        private int lastColumnClicked = 0;
        /// <summary>
        /// Makes the resize-to-content happen once, on the first successful load; later reloads
        /// keep the user's column widths.
        /// </summary>
        private bool resizedAfterLoad = false;
        /// <summary>
        /// Starts empty so the Any() checks are false when the registry value is absent or empty.
        /// </summary>
        private string[] excludedProducts = new string[0];
        private string[] excludedPublishers = new string[0];
        /// <summary>
        /// Together with hideWindows10Apps it decides whether store apps are loaded and how the
        /// progress bar is split into stages.
        /// </summary>
        private bool isWindows10 = true;  // assume first
        /// <summary>
        /// These flags are set in SetupEnvironment; each is true only when its registry DWORD
        /// equals 1.
        /// </summary>
        private bool showUserApps = false;
        private bool hideRepair = false;
        private bool hideModify = false;
        private bool hideWindows10Apps = false;
        private bool ignoreNoRemove = false;
        private bool showBlockedUninstallers = false;
        /// <summary>
        /// Adds store-app rows to the table and supplies their icons through AppIconLookup, keyed
        /// by the row Identifier.
        /// </summary>
        AppStore appStore;
        #endregion

        #region constructor
        /// <summary>
        /// Order matters: the logger must be set before SetupEnvironment logs. SetupEnvironment
        /// touches no controls, so it can run before InitializeComponent, while the columns and
        /// timer need the controls it creates.
        /// </summary>
        public AddRemove(ILogger logger)
        {
            // Init
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            SetupEnvironment();
            InitializeComponent();
            // Must exist before the first timer tick, because GetProductDataTable and
            // GenerateImageList both use it.
            appStore = new(logger);

            // These five columns must stay in the same order as the sub-items built in
            // GetProductList. ResizeColumns and ListViewItemComparer both address them by index 0
            // to 4.
            listView1.Columns.Add("Name");
            listView1.Columns.Add("Publisher");
            listView1.Columns.Add("Installed On");
            listView1.Columns.Add("Size");
            listView1.Columns.Add("Version");

            // Set up search timer
            searchTimer = new System.Windows.Forms.Timer();
            // 1000 ms delay before loading, so a search only reloads once typing has paused for a
            // second.
            searchTimer.Interval = 1000;
            searchTimer.Tick += SearchTimer_Tick;
            // Starting it here makes the first load happen about a second after construction, on
            // the UI thread, since this is a Windows Forms timer.
            searchTimer.Start();
        }

        /// <summary>
        /// Reads every setting once. Changing the registry has no effect until a new form is
        /// created.
        /// </summary>
        private void SetupEnvironment()
        {
            // this is to indicate that the software has been launched by the tool; otherwise child processes can spawn new instances
            Environment.SetEnvironmentVariable("ChildOfSyraTec", "1");

            // Registry.GetValue returns null when this key is missing and the supplied default
            // when only the value is missing. The null checks and nullable casts below treat both
            // cases as "not set".
            string registryPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Zendedex";
            string excludedProductsString = (string)Registry.GetValue(registryPath, "AddRemoveProductExcludes", "");
            if (!string.IsNullOrEmpty(excludedProductsString))
            {
                // Entries are not trimmed. Each is later lowercased and matched as a substring of
                // the lowercased publisher or product name, so "foo" also hides "Foobar Tools".
                excludedProducts = excludedProductsString.Split(',');
            }
            string excludedPublishersString = (string)Registry.GetValue(registryPath, "AddRemovePublisherExcludes", "");
            if (!string.IsNullOrEmpty(excludedPublishersString))
            {
                excludedPublishers = excludedPublishersString.Split(',');
            }
            // The cast to int? expects a DWORD value. A missing key gives null, and null compared
            // with 1 is false.
            hideRepair = (int?)Registry.GetValue(registryPath, "AddRemoveHideRepair", 0) == 1;
            hideModify = (int?)Registry.GetValue(registryPath, "AddRemoveHideModify", 0) == 1;
            showUserApps = (int?)Registry.GetValue(registryPath, "AddRemoveShowUserApps", 0) == 1;
            hideWindows10Apps = (int?)Registry.GetValue(registryPath, "AddRemoveHideWindows10Apps", 0) == 1;
            showBlockedUninstallers = (int?)Registry.GetValue(registryPath, "AddRemoveShowBlockedUninstallers", 0) == 1;
            ignoreNoRemove = (int?)Registry.GetValue(registryPath, "IgnoreNoRemove", 0) == 1;

            // Logs only the counts of the parsed lists.
            _logger.LogInformation($"ProgramUtility: {excludedProducts.Length} excluded products, {excludedPublishers.Length} excluded publishers");
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// HeaderSize fits each column to its header text, as used on form load. ColumnContent fits
        /// the widest entry and is used once, after the first load.
        /// </summary>
        private void ResizeColumns(bool columnContent = false)
        {
            ColumnHeaderAutoResizeStyle autoresizeStyle = ColumnHeaderAutoResizeStyle.HeaderSize;
            if (columnContent)
            {
                autoresizeStyle = ColumnHeaderAutoResizeStyle.ColumnContent;
            }
            listView1.AutoResizeColumn(0, autoresizeStyle);
            listView1.AutoResizeColumn(1, autoresizeStyle);
            listView1.AutoResizeColumn(2, autoresizeStyle);
            listView1.AutoResizeColumn(3, autoresizeStyle);
            listView1.AutoResizeColumn(4, autoresizeStyle);
        }

        /// <summary>
        /// Stopping first keeps a slow load from being followed at once by another tick. The whole
        /// reload runs synchronously on the UI thread.
        /// </summary>
        private void SearchTimer_Tick(Object sender, EventArgs e)
        {
            searchTimer.Stop();
            GetProductList();
        }

        /// <summary>
        /// Builds a fresh table each call. Columns added by name alone are text columns, so every
        /// value stored below is turned into text. That is why FormatSize, GetRowString and
        /// Int32.Parse later work on strings.
        /// </summary>
        private DataTable GetProductDataTable()
        {
            // Resets the bar for this load. AddProductsFromKey measures its stage from the current
            // Value, so this reset must come before the first call.
            progressBar1.Value = 0;
            progressBar1.Visible = true;
            listView1.UseWaitCursor = true;
            // Setup the data structure holding the data
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Name");
            dataTable.Columns.Add("Identifier");
            dataTable.Columns.Add("InstallerId");
            dataTable.Columns.Add("Publisher");
            dataTable.Columns.Add("InstalledDate");
            dataTable.Columns.Add("Version");
            dataTable.Columns.Add("EstimatedSize");
            dataTable.Columns.Add("Size");
            dataTable.Columns.Add("FormattedSize");
            dataTable.Columns.Add("UninstallString");
            dataTable.Columns.Add("InstallLocation");
            dataTable.Columns.Add("ModifyPath");
            dataTable.Columns.Add("NoModify");
            dataTable.Columns.Add("NoRemove");
            dataTable.Columns.Add("NoRepair");
            dataTable.Columns.Add("DisplayIcon");
            dataTable.Columns.Add("ImageListIndex");
            dataTable.Columns.Add("NoElevateOnModify");
            dataTable.Columns.Add("KeyName");
            dataTable.Columns.Add("ParentKeyName");
            dataTable.Columns.Add("ParentDisplayName");
            dataTable.Columns.Add("WindowsInstaller");
            dataTable.Columns.Add("IsWindowsStore");
            dataTable.Columns.Add("PackageFullName");

            // Each source gets a stage ending at a multiple of this value. With store apps the
            // stages end at 18, 36, 54 and 90. Without them they end at 30, 60 and 90.
            // GetProductList later sets the bar to 100.
            int percentPerTask = (isWindows10 && !hideWindows10Apps) ? 18 : 30;
            // 64-bit software on 64-bit machines
            AddProductsFromKey(dataTable, RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64), @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", (percentPerTask));
            // 32-bit software on 32-bit machines or inside 32-bit process on 64-bit machines
            AddProductsFromKey(dataTable, RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", (percentPerTask * 2));
            // Current user software
            if (showUserApps)
            {
                // Opened only when the AddRemoveShowUserApps setting is 1. With it off, this stage
                // is skipped and the bar jumps to the next stage's end.
                AddProductsFromKey(dataTable, RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64), @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", (percentPerTask * 3));
            }

            if (isWindows10 && !hideWindows10Apps)
            {
                // Store apps fill the bar up to 5 times the stage size. The bar is forced to that
                // value afterwards in case the call stopped short.
                appStore.AddAppStoreApps(dataTable, progressBar1, (percentPerTask * 5));
                progressBar1.Value = (percentPerTask * 5);
            }

            return dataTable;
        }

        /// <summary>
        /// Adds one row per usable subkey of keypath. The caller hands over regHive, which is
        /// closed in the finally block even when opening or reading fails. Errors for a single
        /// subkey are logged and skipped; an error at key level ends the stage.
        /// </summary>
        private void AddProductsFromKey(DataTable dataTable, RegistryKey regHive, string keypath, int maxPercentPerTask)
        {
            try
            {
                using (RegistryKey key = regHive.OpenSubKey(keypath))
                {
                    if (key != null)
                    {
                        string[] productKey = key.GetSubKeyNames();
                        // The +1 keeps the summed increments below the stage span. For example,
                        // 200 subkeys in an 18-point stage starting at 0 give 18/201, about 0.09
                        // per item; cast to int that is 0, so the bar moves only in the finally
                        // block.
                        int totalCount = productKey.Count() + 1;
                        double percentPerItem = (double)(maxPercentPerTask - progressBar1.Value) / totalCount;

                        foreach (var subkeyname in productKey)
                        {
                            // If OpenSubKey returns null, the first GetValue throws. The inner
                            // catch then logs it and moves on to the next subkey.
                            using (RegistryKey subkey = key.OpenSubKey(subkeyname))
                            {
                                try
                                {
                                    string name = (string)subkey.GetValue("DisplayName");
                                    object systemComponent = subkey.GetValue("SystemComponent");
                                    bool isOk;
                                    // isOk is true when SystemComponent holds a nonzero integer,
                                    // such as DWORD 1 or the string "1". Those entries are skipped
                                    // along with entries that have no DisplayName.
                                    isOk = ((systemComponent != null) && Int32.TryParse(systemComponent.ToString(), out int res) && res != 0);

                                    if (string.IsNullOrEmpty(name) | isOk)
                                    {
                                        continue; // These are minimum fields we need in order to present this so skip
                                    }
                                    else
                                    {
                                        DataRow row = dataTable.NewRow();
                                        // Marks registry rows. GenerateImageList checks this
                                        // column for "1" to find store apps.
                                        row["IsWindowsStore"] = 0;
                                        row["Name"] = name;
                                        // A new GUID on every load, so Tags from an earlier load
                                        // never match a rebuilt table.
                                        row["Identifier"] = Guid.NewGuid();
                                        row["Version"] = subkey.GetValue("DisplayVersion");
                                        row["Publisher"] = subkey.GetValue("Publisher");
                                        row["DisplayIcon"] = subkey.GetValue("DisplayIcon");

                                        row["Size"] = subkey.GetValue("Size");
                                        row["EstimatedSize"] = subkey.GetValue("EstimatedSize");
                                        // Prefers EstimatedSize and falls back to Size. A missing
                                        // registry value (null) is stored as DBNull, which is what
                                        // these checks test. Because the columns hold text,
                                        // FormatSize receives a string here.
                                        row["FormattedSize"] = (row["EstimatedSize"] != DBNull.Value ? FormatSize(row["EstimatedSize"]) : (row["Size"] != DBNull.Value ? FormatSize(row["Size"]) : null));

                                        // The raw subkey name. For MSI products it is the product
                                        // code that the OnClick methods pass to msiexec.
                                        row["KeyName"] = subkeyname;
                                        // Rows with a ParentKeyName are treated as children: they
                                        // are left out of the list and get no icon.
                                        row["ParentKeyName"] = subkey.GetValue("ParentKeyName");
                                        row["ParentDisplayName"] = subkey.GetValue("ParentDisplayName");
                                        row["ModifyPath"] = subkey.GetValue("ModifyPath");

                                        if (guidRegex.IsMatch(subkeyname))
                                        {
                                            // The "N" format gives 32 hex digits with no hyphens,
                                            // uppercased.
                                            string tempName = new Guid(subkeyname).ToString("N").ToUpper();
                                            StringBuilder builder = new(32);
                                            // Reorders those digits: positions 0 to 7 reversed, 8
                                            // to 11 reversed, 12 to 15 reversed, then each
                                            // following pair swapped. If the digits start
                                            // "12345678ABCD", the result starts "87654321DCBA".
                                            // GenerateImageList uses the result as a key name
                                            // under Installer\Products.
                                            foreach (var value in "7,6,5,4,3,2,1,0,11,10,9,8,15,14,13,12,17,16,19,18,21,20,23,22,25,24,27,26,29,28,31,30".Split(','))
                                            {
                                                builder.Append(tempName[Int32.Parse(value)]);
                                            }
                                            row["InstallerId"] = builder.ToString();
                                        }

                                        // Only an eight-character string is parsed, read as a
                                        // four-digit year, two-digit month and two-digit day. Any
                                        // other form falls through to the last-modified fallback.
                                        object installDate = subkey.GetValue("InstallDate");
                                        if (
                                            installDate is string installDateString &&
                                            !string.IsNullOrEmpty(installDateString) &&
                                            installDateString.Length == 8
                                        )
                                        {
                                            var year = installDateString.Substring(0, 4);
                                            var month = installDateString.Substring(4, 2);
                                            var day = installDateString.Substring(6, 2);
                                            try
                                            {
                                                // An impossible value such as month 13 makes Parse
                                                // throw. The warning is logged, InstalledDate stays
                                                // DBNull, and the fallback below runs.
                                                row["InstalledDate"] = DateTime.Parse(year + "-" + month + "-" + day);
                                            }
                                            catch (Exception e)
                                            {
                                                _logger.LogWarning(e, "Failed to parse installed date, for " + name);
                                            }
                                        }

                                        if (row["InstalledDate"] == DBNull.Value)
                                        {
                                            // If we don't have an install date, attempt to use the last modified date on the registry key as a fallback
                                            RegistryHive registryHive = RegistryHive.LocalMachine;
                                            // The base key's name contains "USER" only for
                                            // HKEY_CURRENT_USER, so the helper reads the key from
                                            // the matching hive.
                                            if (regHive.Name.Contains("USER"))
                                            {
                                                registryHive = RegistryHive.CurrentUser;
                                            }
                                            // The hive is passed as its numeric enum value, with
                                            // the full subkey path. A null result leaves the date
                                            // empty.
                                            var lastModified = Helper.GetRegistryKeyLastModified((int)registryHive, keypath + "\\" + subkeyname);
                                            if (lastModified != null)
                                            {
                                                row["InstalledDate"] = lastModified;
                                            }
                                        }

                                        row["NoModify"] = subkey.GetValue("NoModify");
                                        row["NoRemove"] = subkey.GetValue("NoRemove");
                                        row["NoRepair"] = subkey.GetValue("NoRepair");

                                        row["UninstallString"] = subkey.GetValue("UninstallString");
                                        row["InstallLocation"] = subkey.GetValue("InstallLocation");
                                        row["NoElevateOnModify"] = subkey.GetValue("NoElevateOnModify");

                                        row["WindowsInstaller"] = subkey.GetValue("WindowsInstaller");

                                        // A row is added only after every field is set. If any
                                        // field throws first, the row is dropped by the catch
                                        // below.
                                        dataTable.Rows.Add(row);

                                        // Truncated increments are added only while below the
                                        // stage end; the finally block sets the exact end value.
                                        if (progressBar1.Value < maxPercentPerTask)
                                        {
                                            progressBar1.Value += (int)percentPerItem;
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    _logger.LogError(e, "ProgramUtility: Failed to add product for subkey " + subkeyname);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A missing key is normal and only logged; the finally block still
                        // completes this stage.
                        _logger.LogInformation("The registry key " + regHive.Name + "\\" + keypath + " doesn't exist.");
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unexpected error accessing the registry key " + regHive.Name + "\\" + keypath + ".");
            }
            finally
            {
                // Leaves the bar at this stage's end whatever happened, so the next call measures
                // its span from there.
                progressBar1.Value = maxPercentPerTask;
                regHive.Close();
                regHive.Dispose();
            }
        }

        /// <summary>
        /// Treats the value as kilobytes and uses integer division. For example, 5000 gives "4 MB",
        /// 2000000 gives "1 GB", and exactly 1024 gives "1024 KB" because the checks are strict.
        /// Non-numeric text, null, DBNull and negative numbers all give "".
        /// </summary>
        private string FormatSize(object size)
        {
            if (size == null || size == DBNull.Value)
            {
                return "";
            }
            if (size is string sstr)
            {
                if (!Int32.TryParse(sstr, out int temp))
                {
                    return "";
                }
                // Swaps the parsed number into the object so the int checks below work for both
                // strings and boxed ints.
                size = temp;
            }

            if ((int)size < 0)
            {
                return "";
            }

            int sizeKb = (int)size;

            if (sizeKb > 1024 * 1024)
            {
                return string.Format("{0} GB", sizeKb / 1024 / 1024);
            }

            if (sizeKb > 1024)
            {
                return string.Format("{0} MB", sizeKb / 1024);
            }

            return string.Format("{0} KB", sizeKb);
        }

        /// <summary>
        /// Turns DBNull into "" so callers can compare and lowercase without null checks.
        /// </summary>
        private string GetRowString(object rowvalue)
        {
            if (rowvalue == DBNull.Value)
            {
                return "";
            }
            if (rowvalue is string sval)
            {
                return sval;
            }
            return rowvalue.ToString();
        }
        /// <summary>
        /// Full reload: it rereads every source, rebuilds icons and replaces all list items.
        /// Filtering is a case-insensitive substring match of the search text against name or
        /// publisher. Excluded rows are dropped unless showBlockedUninstallers is set. Any
        /// exception is logged and the list keeps its earlier items.
        /// </summary>
        private void GetProductList()
        {
            try
            {
                // Read before the slow load, so text typed during the load is picked up by the
                // next timer tick.
                string searchterm = searchBox.Text;

                // Capture current data
                productTable = GetProductDataTable();

                // Set up image list
                GenerateImageList();

                // Shown once icons are done, as the last stage before the list is filled.
                progressBar1.Value = 100;
                List<ListViewItem> filteredList = new();
                foreach (DataRow row in productTable.Rows)
                {
                    string pubname, prodname = null;
                    // Only top-level rows are listed; child rows stay in the table but never
                    // appear.
                    if (row["ParentKeyName"] == DBNull.Value)
                    {
                        prodname = GetRowString(row["Name"]).ToLower();
                        pubname = GetRowString(row["Publisher"]).ToLower();
                        // Blank or whitespace-only search text shows every row.
                        if (string.IsNullOrWhiteSpace(searchterm) || prodname.Contains(searchterm.ToLower()) || pubname.Contains(searchterm.ToLower()))
                        {
                            // With showBlockedUninstallers on, excluded rows stay visible, but
                            // RenderActionButtons hides all their action buttons.
                            if (!showBlockedUninstallers && (excludedPublishers.Any(p => pubname.Contains(p.ToLower())) || excludedProducts.Any(p => prodname.Contains(p.ToLower()))))
                            {
                                continue;
                            }
                            // Sub-items follow the column order set up in the constructor: name,
                            // publisher, date, size, version.
                            ListViewItem product = new ListViewItem(GetRowString(row["Name"]));
                            string publisherName = GetRowString(row["Publisher"]);
                            product.SubItems.Add(new ListViewItem.ListViewSubItem(product, publisherName));
                            product.SubItems.Add(new ListViewItem.ListViewSubItem(product, GetRowString(row["InstalledDate"])));
                            string size = GetRowString(row["FormattedSize"]);
                            product.SubItems.Add(new ListViewItem.ListViewSubItem(product, size));
                            string version = GetRowString(row["Version"]);
                            product.SubItems.Add(new ListViewItem.ListViewSubItem(product, version));
                            // The Identifier text is the only link from an item back to its
                            // DataRow; GetSelectedRow matches on it.
                            product.Tag = GetRowString(row["Identifier"]);
                            string imageListIndex = GetRowString(row["ImageListIndex"]);
                            if (!string.IsNullOrEmpty(imageListIndex))
                            {
                                // GenerateImageList stored the index as text. It points into both
                                // image lists, which are kept in step.
                                product.ImageIndex = Int32.Parse(imageListIndex);
                            }
                            filteredList.Add(product);
                        }
                    }
                }
                progressBar1.Visible = false;
                listView1.UseWaitCursor = false;
                // Clearing the selection first means RenderActionButtons finds no row and hides
                // every button. The selection handler below never does this, because it ignores an
                // empty selection.
                listView1.SelectedItems.Clear();
                RenderActionButtons();
                listView1.Items.Clear();
                listView1.Items.AddRange(filteredList.ToArray());
                // Reapplies the last chosen column and direction to the new items.
                SortListView();
                if (!resizedAfterLoad)
                {
                    ResizeColumns(true);
                    resizedAfterLoad = true;
                }

                // The refresh control is a RadioButton drawn as a button, so a click leaves it
                // checked. Unchecking here restores its look, and its MouseLeave handler reads
                // this state.
                btnRefresh.Checked = false;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to calculate product list");
            }
        }

        /// <summary>
        /// Splits a command line into { executable, arguments }. A null or empty command gives
        /// null. When nothing splits off, the arguments slot is null and the whole command is the
        /// executable.
        /// </summary>
        private string[] ExtractApplicationPath(string command)
        {
            if (string.IsNullOrEmpty(command))
                return null;
            string[] result = new string[2];
            string appPath = null;
            string arguments = null;

            command = command.Trim();

            // Command starts with quotes - assume a quoted app path..  this could be the whole command ""quoted\path" /q" or something like ""quoted\path"" -q
            if (command.IndexOf('"') == 0)
            {
                int i = 1;
                var nextQuote = command.IndexOf('"', 1);
                appPath = command.Substring(i, nextQuote - 1);
                nextQuote += 1;
                // When the closing quote is the last character, nothing is returned here, and the
                // command, quotes included, goes on to the space search below.
                if (nextQuote < command.Length)
                {
                    arguments = command.Substring(nextQuote);
                    arguments = arguments.TrimStart(' ').TrimEnd(' ');
                    result[0] = StripDoubleBackslash(appPath);
                    result[1] = arguments;
                    return result;
                }
            }

            // Unquoted apps may have spaces in their filenames
            for (int space = command.IndexOf(' '); space > 0 && space < command.Length; space = command.IndexOf(' ', space + 1))
            {
                var path = command.Substring(0, space);
                if (File.Exists(path))
                {
                    appPath = path;
                    arguments = command.Substring(space + 1);
                    arguments = arguments.TrimStart(' ').TrimEnd(' ');
                    result[0] = StripDoubleBackslash(appPath);
                    result[1] = arguments;
                    return result;
                }
            }

            // No prefix matched a file, so the whole command is treated as the executable, with no
            // arguments.
            result[0] = StripDoubleBackslash(command);
            result[1] = null;
            return result;
        }

        /// <summary>
        /// Collapses doubled backslashes, unless the path is a UNC path, whose leading pair must
        /// stay. An empty input gives null.
        /// </summary>
        private string StripDoubleBackslash(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            try
            {
                // The Uri constructor throws for relative or malformed paths. The empty catch then
                // lets those fall through to the replace.
                var uri = new Uri(path);
                if (uri.IsUnc)
                {
                    return path;
                }
            }
            catch { }
            // For example, C:\Dir\\app.exe becomes C:\Dir\app.exe.
            return path.Replace("\\\\", "\\");
        }

        /// <summary>
        /// Starts the command directly, not through a shell string, and blocks until it exits. It
        /// returns the exit code, or -1 when the process could not be started or an exception was
        /// thrown.
        /// </summary>
        private int RunProcessInBackground(string command)
        {
            string tempCommand = Commandline.NormalizeMsiexecCommand(command);
            if (tempCommand != command)
            {
                command = tempCommand;
            }
            // Called before the try, so an exception while splitting reaches the caller instead of
            // being logged here.
            string[] tokens = ExtractApplicationPath(command);

            try
            {
                // Extract the application and the command line options so that we can call these directly rather than through the shell
                Process process;
                // A null tokens array, from an empty command, throws here inside the try, so the
                // call logs and returns -1.
                if (!string.IsNullOrEmpty(tokens[1]))
                {
                    process = Process.Start(tokens[0], tokens[1]);
                }
                else
                {
                    process = Process.Start(tokens[0]);
                }
                if (process == null)
                {
                    _logger.LogError("ProgramUtility: Could not start process " + command);
                    return -1;
                }
                // Polls every 300 ms and pumps the message queue, so the window keeps repainting.
                // Clicks and timer ticks queued during the wait are also handled before this
                // method returns.
                while (!process.HasExited)
                {
                    Thread.Sleep(300);
                    Application.DoEvents();
                }
                return process.ExitCode;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "ProgramUtility: Exception starting command: " + command);
                return -1;
            }
        }

        /// <summary>
        /// Uninstalls the selected product. MSI products go through msiexec /x with the key name as
        /// product code; all others run their UninstallString. Either way the list is reloaded
        /// afterwards, unless the method returns early.
        /// </summary>
        private void OnClickUninstall()
        {
            DataRow row = GetSelectedRow();

            if (row == null)
            {
                return;
            }

            if (GetRowString(row["WindowsInstaller"]) == "1")
            {
                /* Apps with the WindowsInstaller key set to 1 can be removed by executing
                        msiexec.exe /x GUID */

                string keyname = GetRowString(row["KeyName"]); // the keyname should be a valid guid
                // Only a key name that passes guidRegex is put into the msiexec command line.
                if (string.IsNullOrEmpty(keyname) || !guidRegex.IsMatch(keyname))
                {
                    _logger.LogWarning("ProgramUtility: No keyname for selected row");
                    return;
                }
                // With the full system-directory path, ExtractApplicationPath splits at the first
                // space, because that prefix is the existing msiexec.exe; everything after becomes
                // the arguments, including the marker property.
                var exitcode = RunProcessInBackground(Environment.SystemDirectory + "\\" + "msiexec.exe /x " + keyname + " ChildOfSyraTec=1");
                _logger.LogInformation(string.Format("ProgramUtility: Exit code: {0} return from msiexec.exe /x {1}", exitcode, keyname));
            }
            else
            {
                /* Other apps are removed by executing the uninstall string */
                string un = GetRowString(row["UninstallString"]);
                if (string.IsNullOrEmpty(un))
                {
                    _logger.LogWarning("ProgramUtility: No uninstallstring for selected row");
                    return;
                }

                // checks and fixes dots-mishaps
                string script = Commandline.ValidatedCommandline(un);
                // The exit code is only logged; the list is reloaded whatever the result.
                int exitcode = RunProcessInBackground(script);
                _logger.LogInformation(String.Format("ProgramUtility: Exit code: {0} return from {1}", exitcode, script));
            }

            // Reload so a removed product disappears. It also creates new Identifiers, which
            // clears the selection and hides the buttons.
            GetProductList();
        }

        /// <summary>
        /// force skips the NoModify check; OnClickRepair uses it for its fallback. MSI products run
        /// msiexec /i; all others run ModifyPath exactly as stored.
        /// </summary>
        private void OnClickModify(bool force = false)
        {
            DataRow row = GetSelectedRow();

            if (row == null)
            {
                return;
            }

            // NoModify is compared as text, so a DWORD 1 stored in the table reads as "1".
            if (!force && GetRowString(row["NoModify"]) == "1")
            {
                _logger.LogWarning("ProgramUtility: Selected item has NoModify set");
                return;
            }

            if (GetRowString(row["WindowsInstaller"]) == "1")
            {
                /* Apps with the WindowsInstaller key set to 1 can be modified by executing
                        msiexec.exe /i GUID */
                string keyname = GetRowString(row["KeyName"]); // the keyname should be a valid guid
                if (string.IsNullOrEmpty(keyname) || !guidRegex.IsMatch(keyname))
                {
                    _logger.LogWarning("ProgramUtility: No keyname for selected row");
                    return;
                }
                // Same command shape as uninstall, with /i in place of /x.
                var exitcode = RunProcessInBackground(Environment.SystemDirectory + "\\" + "msiexec.exe /i " + keyname + " ChildOfSyraTec=1");
                _logger.LogInformation(string.Format("ProgramUtility: Exit code: {0} return from msiexec.exe /i {1}", exitcode, keyname));
            }
            else
            {
                // WindowsInstaller apps don't have a ModifyPath
                string modify = GetRowString(row["ModifyPath"]);
                if (string.IsNullOrEmpty(modify))
                {
                    _logger.LogWarning("ProgramUtility: No modifypath for selected row");
                    return;
                }
                // ModifyPath is passed unchanged; only the uninstall string goes through
                // ValidatedCommandline.
                var exitcode = RunProcessInBackground(modify);
                _logger.LogInformation(string.Format("ProgramUtility: Exit code: {0} return from {1}", exitcode, modify));
            }

            // Reloads even when the process failed, so the list reflects any change.
            GetProductList();
        }

        /// <summary>
        /// Runs msiexec /f whenever the key name is a GUID, without checking WindowsInstaller; the
        /// Repair button itself is only shown for rows with WindowsInstaller set to 1. Otherwise it
        /// falls back to a forced modify.
        /// </summary>
        private void OnClickRepair()
        {
            DataRow row = GetSelectedRow();
            if (row == null)
            {
                return;
            }

            // Apps with the WindowsInstaller key set to 1 can be repaired by executing
            // msiexec.exe /f GUID

            string keyname = GetRowString(row["KeyName"]); // the keyname should be a valid guid
            if (string.IsNullOrEmpty(keyname) || !guidRegex.IsMatch(keyname))
            {
                _logger.LogWarning("ProgramUtility: No keyname for Repair with selected row, will attempt Modify");
                // OnClickModify reloads the list itself, so returning here avoids a second reload.
                OnClickModify(true);
                return;
            }
            // /f with the product code and the marker property, launched the same way as the other
            // msiexec actions.
            var exitcode = RunProcessInBackground(Environment.SystemDirectory + "\\" + "msiexec.exe /f " + keyname + " ChildOfSyraTec=1");
            _logger.LogInformation(string.Format("ProgramUtility: Exit code: {0} return from msiexec.exe /f {1}", exitcode, keyname));

            GetProductList();
        }

        /// <summary>
        /// Returns the active DataRow item, based on the tag stored with each item
        /// </summary>
        /// <returns></returns>
        private DataRow GetSelectedRow()
        {
            // Make sure we have a selected item
            if (listView1.SelectedItems.Count == 0 || string.IsNullOrEmpty((string)listView1.SelectedItems[0].Tag))
            {
                // No selection or an empty Tag; callers treat null as "do nothing".
                _logger.LogWarning("ProgramUtility: No Selected Row, returning null");
                return null;
            }

            // Only the first selected item is used, even if several are selected.
            string tag = (string)listView1.SelectedItems[0].Tag;

            // Find specific product in table
            DataRow selected = null;
            // Linear search over all rows. Equals(string, object) succeeds because Identifier
            // holds text. A null result here means the item came from an earlier table.
            foreach (DataRow row in productTable.Rows)
            {
                if (tag.Equals(row["Identifier"]))
                {
                    selected = row;
                    break;
                }
            }

            if (selected == null)
            {
                _logger.LogError("ProgramUtility: Selected Row is null, could not find match for tag " + tag);
            }

            return selected;
        }

        /// <summary>
        /// Resorts the products, based on settings
        /// </summary>
        private void SortListView()
        {
            // The comparer is rebuilt on each call from the stored column and direction.
            SortOrder orderSetting = SortOrder.Descending;
            if (lastColumnAscending)
            {
                orderSetting = SortOrder.Ascending;
            }
            listView1.ListViewItemSorter = new ListViewItemComparer(lastColumnClicked, orderSetting);
            // Sorting is a text comparison, so dates and sizes sort as strings, not as numbers.
            listView1.Sort();
        }

        /// <summary>
        /// Builds two image lists that must stay index-aligned, since one ImageListIndex serves
        /// both. Index 0 is meant as the default icon. Each product icon is added to both lists,
        /// and its index is the new count minus one.
        /// </summary>
        private void GenerateImageList()
        {
            // Products icon
            var largeicons = new ImageList
            {
                ImageSize = new System.Drawing.Size(32, 32),
                TransparentColor = Color.Black,
                ColorDepth = ColorDepth.Depth32Bit
            };

            // Products icon
            var smallicons = new ImageList
            {
                ImageSize = new System.Drawing.Size(16, 16),
                TransparentColor = Color.Black,
                ColorDepth = ColorDepth.Depth32Bit
            };


            // Icon 11 of imageres.dll is the fallback shown for rows without an icon of their own.
            var largeicon = Helper.GetIconAtIndex("%systemroot%\\System32\\imageres.dll", 11, false);
            var smallicon = Helper.GetIconAtIndex("%systemroot%\\System32\\imageres.dll", 11, true);

            // Null where imageres.dll is missing (GetIconAtIndex logs it); the rows then show no icon.
            if (largeicon != null) smallicons.Images.Add(largeicon);
            if (smallicon != null) largeicons.Images.Add(smallicon);

            // Errors are caught per row, so one bad icon does not stop the others.
            foreach (DataRow row in this.productTable.Rows)
            {
                string iconname = "unknown";
                try
                {
                    if (row["Name"] == DBNull.Value)
                    {
                        continue;
                    }
                    iconname = row["Name"].ToString();
                    if (row["ParentKeyName"] != DBNull.Value)
                    {
                        // These are not top level
                        continue;
                    }
                    else
                    {
                        if (row["IsWindowsStore"].ToString() == "1")
                        {
                            // The lookup is keyed by the Guid parsed from the row's Identifier
                            // text. A missing key throws and is logged by the catch below.
                            var icon = appStore.AppIconLookup[Guid.Parse(row["Identifier"].ToString())];
                            smallicons.Images.Add(icon);
                            largeicons.Images.Add(icon);
                            row["ImageListIndex"] = smallicons.Images.Count - 1;
                            continue;
                        }

                        // Set before any lookup that can fail, so every listed registry row keeps
                        // at least the default icon.
                        row["ImageListIndex"] = 0; // set to default

                        /* There are some cases that don't set the DisplayIcon, so we try to pull the icon from somewhere else
                        * for example under HKEY_CLASSES_ROOT\Installer\Products\<InstallerId>\ProductIcon */
                        if ((row["DisplayIcon"] == DBNull.Value) && row["InstallerId"] != DBNull.Value)
                        {
                            // Returns null when that Installer\Products key or its ProductIcon
                            // value is absent; the row then stays without a DisplayIcon.
                            var sval = Registry.GetValue(string.Format("HKEY_CLASSES_ROOT\\Installer\\Products\\{0}", row["InstallerId"]), "ProductIcon", null);

                            if (sval != null)
                            {
                                row["DisplayIcon"] = sval;
                            }
                        }

                        // DisplayIcon can be something like: "C:\Program Files (x86)\SomeSuite\app.ico" or "C:\MyAppFolder\SomeInstaller.exe,0"
                        if ((row["DisplayIcon"] != DBNull.Value))
                        {
                            // There is a display icon value
                            string[] splitDisplayIcon = ((string)row["DisplayIcon"]).Split(',');
                            // "C:\App\setup.exe,0" splits into the path and index 0. With three or
                            // more parts the index stays 0, and only the text before the first
                            // comma is used as the path.
                            var location = splitDisplayIcon[0]; // will be part of just the path or the whole thing before ,
                            location = location.TrimStart('"').TrimEnd('"');

                            // Default to icon at index 0
                            int iconIndex = 0;

                            // Try find the right index if defined
                            if (splitDisplayIcon.Length == 2)
                            {
                                // Non-numeric text makes Parse throw. The catch logs it, and the
                                // row keeps index 0.
                                iconIndex = Int32.Parse(splitDisplayIcon[1]);
                            }

                            // Make sure we have a real icon (try the fallback pattern below if not)
                            if (!string.IsNullOrEmpty(location))
                            {
                                // A bare file name is resolved against the System folder.
                                if (!Path.IsPathRooted(location))
                                {
                                    location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), location);
                                }

                                // A missing file leaves the default index 0.
                                if (!File.Exists(location))
                                {
                                    continue;
                                }

                                // Load icon using the shell32 32x32px icon.
                                var icon = Helper.GetIconAtIndex(location, iconIndex, true);
                                // No icon at that index: the row keeps the default.
                                if (icon == null)
                                    continue;

                                // Load the icon using the shell32 16x16px icons.
                                var smallsizeicon = Helper.GetIconAtIndex(location, iconIndex, false);

                                // Add the icons to their lists
                                smallicons.Images.Add(smallsizeicon);
                                // Both adds happen together so the two lists grow in step; the
                                // row's index is taken from the small list's count.
                                largeicons.Images.Add(icon);

                                // Set the index to this icon

                                row["ImageListIndex"] = smallicons.Images.Count - 1;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The row keeps whatever index was set before the failure, which is 0 for
                    // registry rows.
                    _logger.LogWarning(e, "Unable to load icon for product " + iconname + ".");
                }
            }
            // Both lists are set on the control, so switching View between Details, Tile and
            // LargeIcon needs no reload.
            this.listView1.SmallImageList = smallicons; // The list view uses to change the style dynamically
            this.listView1.LargeImageList = largeicons;
        }

        /// <summary>
        /// Shows each button only when the selected row allows it. No selection, or an excluded
        /// product shown through showBlockedUninstallers, hides all three. For example, an MSI row
        /// with NoRepair "1" and no NoModify shows Uninstall and Change but not Repair.
        /// </summary>
        private void RenderActionButtons()
        {
            DataRow row = GetSelectedRow();
            if (row == null)
            {
                // Nothing selected - remove buttons
                btnUninstall.Visible = false;
                btnRepair.Visible = false;
                btnChange.Visible = false;
            }
            else
            {
                if (showBlockedUninstallers)
                {
                    string pubname = GetRowString(row["Publisher"]).ToLower();
                    string prodname = GetRowString(row["Name"]).ToLower();
                    if (excludedPublishers.Any(p => pubname.Contains(p.ToLower())) || excludedProducts.Any(p => prodname.Contains(p.ToLower())))
                    {
                        btnUninstall.Visible = false;
                        btnRepair.Visible = false;
                        btnChange.Visible = false;
                        return;
                    }
                }
                // ignoreNoRemove shows Uninstall even for rows marked NoRemove.
                btnUninstall.Visible = (GetRowString(row["NoRemove"]) != "1") || ignoreNoRemove;
                // Repair needs an MSI product, since OnClickRepair drives msiexec /f.
                btnRepair.Visible = (
                    (!hideRepair) &&
                    (GetRowString(row["NoRepair"]) != "1") &&
                    (GetRowString(row["WindowsInstaller"]) == "1")
                );
                // Change needs either MSI, for msiexec /i, or a ModifyPath to run.
                btnChange.Visible = (
                    (!hideModify) &&
                    (GetRowString(row["NoModify"]) != "1") &&
                    (GetRowString(row["WindowsInstaller"]) == "1" || !string.IsNullOrEmpty(GetRowString(row["ModifyPath"])))
                );
            }
        }
        #endregion

        #region Form events

        /// <summary>
        /// Sets the direction and last column clicked that the list view should be sorted by
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the same column again flips the direction; a new column always starts
            // ascending. For example, Name, Name, Publisher gives ascending, descending, then
            // ascending.
            if (lastColumnClicked == e.Column)
            {
                lastColumnAscending = !lastColumnAscending;
            }
            else
            {
                lastColumnAscending = true;
            }

            lastColumnClicked = e.Column;

            // Begin sorting
            SortListView();
        }

        /// <summary>
        /// Clears all three view buttons so the click handler can check just the chosen one.
        /// </summary>
        private void UnsetViewButtonStates()
        {
            btnDetails.Checked = false;
            btnDetails.FlatAppearance.BorderSize = 0;
            btnIcon.Checked = false;
            btnIcon.FlatAppearance.BorderSize = 0;
            btnTile.Checked = false;
            btnTile.FlatAppearance.BorderSize = 0;
        }

        /// <summary>
        /// Wired to Click rather than CheckedChanged. It sets the Details view and gives only this
        /// button a border.
        /// </summary>
        private void btnDetails_CheckedChanged(object sender, EventArgs e)
        {
            UnsetViewButtonStates();
            listView1.View = View.Details;
            btnDetails.Checked = true;
            btnDetails.FlatAppearance.BorderSize = 1;
        }

        /// <summary>
        /// Hover shows a border.
        /// </summary>
        private void btnDetails_MouseEnter_1(object sender, EventArgs e)
        {
            btnDetails.FlatAppearance.BorderSize = 1;
        }

        /// <summary>
        /// On leave, the border is kept only if this view is the active one.
        /// </summary>
        private void btnDetails_MouseLeave_1(object sender, EventArgs e)
        {
            btnDetails.FlatAppearance.BorderSize = ((RadioButton)sender).Checked == true ? 1 : 0;
        }

        /// <summary>
        /// Same pattern as the Details handler, for Tile view.
        /// </summary>
        private void btnTile_CheckedChanged(object sender, EventArgs e)
        {
            UnsetViewButtonStates();
            listView1.View = View.Tile;
            btnTile.Checked = true;
            btnTile.FlatAppearance.BorderSize = 1;
        }

        private void btnTile_MouseEnter(object sender, EventArgs e)
        {
            btnTile.FlatAppearance.BorderSize = 1;
        }

        private void btnTile_MouseLeave(object sender, EventArgs e)
        {
            btnTile.FlatAppearance.BorderSize = ((RadioButton)sender).Checked == true ? 1 : 0;
        }

        /// <summary>
        /// Same pattern, for LargeIcon view.
        /// </summary>
        private void btnIcon_CheckedChanged(object sender, EventArgs e)
        {
            UnsetViewButtonStates();
            listView1.View = View.LargeIcon;
            btnIcon.Checked = true;
            btnIcon.FlatAppearance.BorderSize = 1;
        }

        private void btnIcon_MouseEnter(object sender, EventArgs e)
        {
            btnIcon.FlatAppearance.BorderSize = 1;
        }

        private void btnIcon_MouseLeave(object sender, EventArgs e)
        {
            btnIcon.FlatAppearance.BorderSize = ((RadioButton)sender).Checked == true ? 1 : 0;
        }

        private void btnRefresh_MouseEnter(object sender, EventArgs e)
        {
            btnRefresh.FlatAppearance.BorderSize = 1;
        }

        /// <summary>
        /// Refresh stays checked only until GetProductList unchecks it at the end of a reload.
        /// </summary>
        private void btnRefresh_MouseLeave(object sender, EventArgs e)
        {
            btnRefresh.FlatAppearance.BorderSize = ((RadioButton)sender).Checked == true ? 1 : 0;
        }

        /// <summary>
        /// Reloads at once, on the UI thread, without waiting for the search timer.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            GetProductList();
        }

        private void btnUninstall_Click(object sender, EventArgs e)
        {
            OnClickUninstall();
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            OnClickModify();
        }

        private void btnRepair_Click(object sender, EventArgs e)
        {
            OnClickRepair();
        }

        /// <summary>
        /// Restarting the timer delays the reload until one second after the last keystroke.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            searchTimer.Stop();
            searchTimer.Start();
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An empty selection is ignored, so the buttons keep the last row's state until the
            // next reload. A click then finds no row in GetSelectedRow and does nothing.
            if (listView1.SelectedItems.Count > 0)
            {
                // handle selection of one item, could be uninstall or change
                RenderActionButtons();
            }
        }

        /// <summary>
        /// Fits headers before any data exists; GetProductList fits the content after the first
        /// load.
        /// </summary>
        private void AddRemove_Load(object sender, EventArgs e)
        {
            ResizeColumns();
        }
        #endregion

    }


    /// <summary>
    /// Orders ListViewItems by the text of one sub-item. Descending negates the result.
    /// </summary>
    public class ListViewItemComparer : System.Collections.IComparer
    {
        private int col;
        private SortOrder order;

        /// <summary>
        /// Defaults to the first column, ascending.
        /// </summary>
        public ListViewItemComparer()
        {
            col = 0;
            order = SortOrder.Ascending;
        }

        public ListViewItemComparer(int column, SortOrder order)
        {
            col = column;
            this.order = order;
        }

        /// <summary>
        /// Compares two items by name, to allow sorting on the GUI
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            int returnVal;
            
            // Culture-aware string comparison of the chosen sub-item. Ascending puts "10 MB"
            // before "900 KB", because '1' sorts before '9'. Every item needs a sub-item at col,
            // which the five-column items built in GetProductList have.
            returnVal = String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
            if (order == SortOrder.Ascending)
                return returnVal;
            else
                return -returnVal;
        }
    }
}
