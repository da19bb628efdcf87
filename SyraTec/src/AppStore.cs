using Elderen.Diagnostics;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Security.Principal;
using System.Security.Permissions;
using System.Windows.Forms;

namespace SyraTec
{
    /// <summary>
    /// Pairs the current user's Store-signed packages with their entries in the shell Applications
    /// folder. It fills rows of the caller's DataTable and an icon map keyed by each row's
    /// Identifier.
    /// </summary>
    public class AppStore
    {
        private ILogger _logger { get; set; }

        private readonly Guid ApplicationsFolderID = new("1e87508d-89c2-42f0-8a7e-645a0f50ca58"); // Could just reference KnownFolders.Applications, but this is clearer
        /// <summary>
        /// Keys here equal the "Identifier" column of the row added at the same time.
        /// </summary>
        public Dictionary<Guid, Icon> AppIconLookup { get; }

        public string CurrentUser =>
            WindowsIdentity.GetCurrent().Name;

        public AppStore(ILogger logger)
        {
            _logger = logger;
            AppIconLookup = new Dictionary<Guid, Icon>();
        }

        /// <summary>
        /// Returns before adding any rows if the package query throws. Progress grows from the
        /// bar's current value towards maxPercentPerTask, one share per matched app.
        /// </summary>
        public void AddAppStoreApps(DataTable dataTable, ProgressBar progressBar1, int maxPercentPerTask)
        {
            Dictionary<string, PSObject> psobjects = new();

            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    // Packages of any SignatureKind other than Store are left out.
                    ps.AddCommand("Get-AppxPackage")
                                .AddParameter("User", CurrentUser)
                                .AddCommand("Where")
                                .AddParameter("Property", "SignatureKind")
                                .AddParameter("-eq")
                                .AddParameter("Value", "Store");

                    ps.Invoke()
                      .ToList()
                        .ForEach(r =>
                        {
                            // The key is PackageFamilyName, which equals the part of a shell
                            // parsing name before "!". A later package with the same family name
                            // is skipped, so the first one returned is kept.
                            var key = r.Properties["PackageFamilyName"].Value.ToString(); // This is the app id - matching the parsing name later
                            if (!psobjects.ContainsKey(key))
                            {
                                psobjects.Add(key, r);
                            }
                        });

                }
            }
            catch (CmdletInvocationException ex)
            {
                _logger.LogError(ex, $"ProgramUtility: CmdletInvocationException had been thrown with the message: \"{ex.Message}\"");
                return;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"ProgramUtility: Common exception had been thrown with the message: \"{ex.Message}\"");
                return;
            }

            var appsFolder = KnownFolderHelper.FromKnownFolderId(ApplicationsFolderID);

            // The extra one keeps the divisor above zero when the folder is empty. Example: 49
            // items, bar at 20 and max 70 give 50 / 50 = 1 percent per app.
            int appCount = appsFolder.Count() + 1; // We just want a dynamic count to modify the progress bar with
            double percent = (maxPercentPerTask - progressBar1.Value) / (double)appCount; // To float

            // For Windows Store EntApps, we'll collect them from the known location for shell objects
            foreach (ShellObject item in appsFolder)
            {
                // These are always for the current user so we don't see/use UserDataPath to cross reference, though it's an easy place to get install location
                if (item.ParsingName.Contains("!"))
                {
                    //  Once the string "!" is parsed, we only want the first part
                    var appId = item.ParsingName.Split('!').First();
                    // Shell entries whose family name has no Store package from the query are
                    // skipped.
                    if (psobjects.ContainsKey(appId))
                    {
                        var psobj = psobjects[appId];

                        // We need the inner publisher id, as the display string uses english char substitutions
                        string publisher = string.Empty;
                        var publisherRaw = psobj.Properties["Publisher"].Value.ToString();
                        // Publisher is a distinguished name. The first comma-separated part, minus
                        // its first three characters ("CN="), becomes the publisher. For example,
                        // "CN=Contoso, O=Contoso" gives "Contoso".
                        if (publisherRaw.Contains(",") && publisherRaw.Contains("CN="))
                        {
                            string firstpart = psobj.Properties["Publisher"].Value.ToString().Split(',').FirstOrDefault();
                            
                            // Make sure not just a guid
                            if (!Guid.TryParse(firstpart, out var _))
                            {
                                publisher = firstpart?.Substring(3, firstpart.Length - 3);
                            }
                        }

                        string packageFullName = psobj.Properties["PackageFullName"].Value.ToString();

                        if (string.IsNullOrEmpty(publisher) && packageFullName.Contains("."))
                        {
                            publisher = packageFullName.Split('.').FirstOrDefault() ?? string.Empty;
                        }

                        var installationFolder = item.Properties.DefaultPropertyCollection.FirstOrDefault(p => p.CanonicalName == "System.AppUserModel.PackageInstallPath");
                        // A new guid is made for each row, so the same app gets a different
                        // identifier on every run.
                        Guid appIdentifier = Guid.NewGuid();
                        // The app is treated as removable when the package has no NonRemovable
                        // property.
                        string nonRemovable = psobj.Properties["NonRemovable"] != null
                            ? psobj.Properties["NonRemovable"].Value.ToString()
                            : "false";

                        var windowsStoreApp = dataTable.NewRow();
                        windowsStoreApp["Name"] = item.Name;
                        windowsStoreApp["Publisher"] = publisher;
                        windowsStoreApp["Version"] = psobj.Properties["Version"].Value.ToString();
                        windowsStoreApp["IsWindowsStore"] = 1; // Sqlite doesn't really have a bool type, so as a convention we go with 0 (means false) or 1 (means true)
                        // Convert.ToBoolean accepts "True" or "False" in any case and throws on
                        // other text.
                        windowsStoreApp["NoRemove"] = Convert.ToBoolean(nonRemovable) ? 1 : 0; // Only well known windows apps have this set to true, so example Xbox Party Chat has this false
                        
                        // App Store Apps don't have normal registry keys, but we can generate a unique identifier 
                        windowsStoreApp["Identifier"] = appIdentifier;
                        // This is null when the shell item has no install path property.
                        windowsStoreApp["InstallLocation"] = installationFolder?.ValueAsObject.ToString(); // ShellObject can also point to an app not on disk - for example see Solitaire or Cortana in store
                        windowsStoreApp["PackageFullName"] = packageFullName; // we'll also need the UninstallString
                        windowsStoreApp["NoRepair"] = 1;
                        windowsStoreApp["UninstallString"] = GetUninstallCommandline(packageFullName);

                        // Each data row is uniquely saved because of the name, which we're using as the key in the UI
                        dataTable.Rows.Add(windowsStoreApp);

                        // Also need to remember the icon based on the appIdentifier - this will allow us to look up the icon associated when sending to the UI - we won't save to SQLite here
                        AppIconLookup.Add(appIdentifier, item.Thumbnail.SmallIcon);

                        // Due to the idiosyncratic nature of running lots of powershell commands on a non-elevated process, we'd like to
                        // update the UI with our progress as this is a visually large task.
                        if (progressBar1.Value < maxPercentPerTask)
                        {
                            // The share is truncated to an int, so a share below 1 never moves the
                            // bar. For example, 200 apps over a 50 percent range give 0.25, so 0
                            // is added each time.
                            progressBar1.Value += (int)percent;
                        }
                    }
                }
            }
        }

        // Provides a command line that a user can run to remove the AppStore app package
        private string GetUninstallCommandline(string packageFullName)
        {
            var powerShellPath = Environment.SystemDirectory + "\\WindowsPowerShell\\v1.0\\powershell.exe";
            // The user name and the package name are both quoted, so spaces or quotes in them stay
            // part of the value.
            return powerShellPath + " -ExecutionPolicy Bypass -Command \"&{ Get-AppxPackage -User " + QuoteForPowerShell(CurrentUser) + " | Where -Property PackageFullName -eq -Value " + QuoteForPowerShell(packageFullName) + " | Remove-AppxPackage }\"";
        }

        // Wraps a value in a PowerShell single-quoted literal so it is passed as plain text
        private static string QuoteForPowerShell(string value)
        {
            // Doubling a single quote is how a single-quoted PowerShell literal holds one, so a'b
            // becomes 'a''b'. Null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Removes only the package with this exact full name for the current user. Errors that the
        /// cmdlets write without terminating stay in the PowerShell error stream and are not
        /// thrown.
        /// </summary>
        public void DeleteAppStoreApp(string packageFullName)
        {
            if (string.IsNullOrEmpty(packageFullName))
            {
                // Also thrown for an empty string.
                throw new ArgumentNullException(nameof(packageFullName));
            }

            using (PowerShell ps = PowerShell.Create())
            {
                ps.AddCommand("Get-AppxPackage")
                     .AddParameter("User", CurrentUser)
                     .AddCommand("Where")
                     .AddParameter("Property", "PackageFullName")
                     .AddParameter("-eq")
                     .AddParameter("Value", packageFullName)
                     .AddCommand("Remove-AppxPackage");

                ps.Invoke();
            }
        }

    }
}
