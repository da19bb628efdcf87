/*
 * String constants for the product's brand, install folders and executable names, kept internal to
 * this assembly.
 */
namespace Elderen.Agent.ApplicationControl.Helpers
{
    internal static  class AgentInstallationInfo
    {
        public const string BrandName = "Dratanor";
        public const string ProductFolderName = "Privilege Manager";
        /// <summary>
        /// Both install paths are relative, backslash-separated subpaths, not absolute folders.
        /// </summary>
        public const string CoreAgentInstallPath = @"Agents\Agent";
        public const string ACAgentInstallPath = @"Agents\ApplicationControl";
        public const string AgentUtilityExecutableFileName = "Agent Utility.exe";

        public const string JITApplicationExecutableFileName = "JITModeManager.exe";

        public const string AgentTrayIconAppName = "Dratanor.Agent.TrayIcon";
        public const string AgentTrayIconExecutableFileName = "Dratanor.Agent.TrayIcon.exe";
        public const string AgentTrayIconExecutableArgToEnableJitOption = "/j";
    }
}
