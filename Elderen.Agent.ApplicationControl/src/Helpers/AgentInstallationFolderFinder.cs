/*
 * Resolves the agent install folder and its Agent and ApplicationControl subfolders. The install
 * folder is read from the InstallFolder registry value on each access, and falls back to Program
 * Files\Dratanor\Privilege Manager when that value is absent.
 */
using System.ComponentModel.Composition;
using System.IO;
using Microsoft.Win32;

namespace Elderen.Agent.ApplicationControl.Helpers
{
    [Export(typeof(IAgentInstallationFolderFinder))]
    public class AgentInstallationFolderFinder : IAgentInstallationFolderFinder
    {
        readonly ISystemSpecialFolderFinder _systemSpecialFolderFinder;

        public AgentInstallationFolderFinder(ISystemSpecialFolderFinder systemSpecialFolderFinder)
        {
            _systemSpecialFolderFinder = systemSpecialFolderFinder;
        }

        static class AgentRegistry
        {
            public const string FullAmsSettingsKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Elderen\\Agent\\";
            public const string InstallFolderEntry = "InstallFolder";

            public static string CurrentInstallFolder
            {
                // Registry.GetValue returns null when the key is missing, and here also when the
                // value is missing, because the default is null. The ?. keeps that null so the
                // fallback applies.
                get { return Registry.GetValue(FullAmsSettingsKey, InstallFolderEntry, null)?.ToString(); }
            }
        }

        string AgentInstallFolder
        {
            get { return AgentRegistry.CurrentInstallFolder ?? Path.Combine(_systemSpecialFolderFinder.ProgramsFilesFolder, "Dratanor", "Privilege Manager"); }
        }

        public string CoreAgentFolder
        {
            // For example, an install folder of C:\X gives C:\X\Agents\Agent.
            get { return Path.Combine(AgentInstallFolder, @"Agents\Agent"); }
        }

        public string ApplicationControlFolder
        {
            get { return Path.Combine(AgentInstallFolder, @"Agents\ApplicationControl"); }
        }
    }
}
