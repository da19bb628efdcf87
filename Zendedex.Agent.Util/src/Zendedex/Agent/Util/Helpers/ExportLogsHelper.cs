using System;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Windows.Forms;
using Elderen.Diagnostics;

namespace Zendedex.Agent.Util.Helpers
{
    /// <summary>
    /// Exports event-log channels (with their messages) to .evtx files. A failure is logged and
    /// reported as false; the event-log calls sit in their own methods so that a runtime without
    /// the event-log API fails there, inside the handlers.
    /// </summary>
    public static class ExportLogsHelper
    {
        public const string AgentChannelName = "PMAgent/Operational";

        /// <summary>
        /// The channel name made a file name: "PMAgent/Operational" gives "PMAgent_Operational.evtx".
        /// </summary>
        public static string GetExportFileName(string channelName)
        {
            return channelName.Replace('/', '_') + ".evtx";
        }

        public static bool ExportEventLog(string channelName, string targetFileName)
        {
            try
            {
                Export(channelName, targetFileName);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to export the '{0}' event log to {1}", channelName, targetFileName);
                return false;
            }
        }

        /// <summary>
        /// Whether the channel is installed on this machine and has a log file.
        /// </summary>
        public static bool ChannelLogFileExists(string channelName)
        {
            try
            {
                return File.Exists(GetLogFilePath(channelName));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to find the log file of the '{0}' event log", channelName);
                return false;
            }
        }

        public static SaveFileDialog CreateSaveDialog()
        {
            return new SaveFileDialog
            {
                Filter = "Event File (*.evtx)|*.evtx",
                DefaultExt = "evtx",
                FileName = GetExportFileName(AgentChannelName),
                OverwritePrompt = true
            };
        }

        /// <summary>
        /// Exports the agent's log to the file chosen in the save dialog, when the dialog was
        /// confirmed, and tells the user how it went.
        /// </summary>
        public static void ExportLogs(string fileName, DialogResult dialogResult)
        {
            if (dialogResult != DialogResult.OK)
            {
                return;
            }

            if (ExportEventLog(AgentChannelName, fileName))
            {
                MessageBox.Show("Exported the agent log to " + fileName, "Export Logs", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("Unable to export the agent log, see logs for details.", "Export Logs", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private static void Export(string channelName, string targetFileName)
        {
            using (var session = new EventLogSession())
            {
                session.ExportLogAndMessages(channelName, PathType.LogName, "*", targetFileName);
            }
        }

        private static string GetLogFilePath(string channelName)
        {
            using (var configuration = new EventLogConfiguration(channelName))
            {
                return Environment.ExpandEnvironmentVariables(configuration.LogFilePath ?? string.Empty);
            }
        }
    }
}
