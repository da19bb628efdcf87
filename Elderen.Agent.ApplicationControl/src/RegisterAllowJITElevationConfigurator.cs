/*
 * Adds or removes an all-users Start Menu shortcut to the JIT mode manager executable, depending
 * on one flag. Configure logs the flag and calls either InstallShortcut or RemoveShortcut. The
 * paths are rebuilt on every access from the injected folder finder and the fixed constants, so
 * nothing is cached. Install does nothing when the .lnk file already exists, and removal does
 * nothing when it is absent, so a repeated call with the same flag has no further effect.
 */
using Elderen.Agent.ApplicationControl.Utils;
using Elderen.Diagnostics;
using System.ComponentModel.Composition;
using System.IO;

namespace Elderen.Agent.ApplicationControl
{
    [Export(typeof(IRegisterAllowJITElevationConfigurator))]
    public class RegisterAllowJITElevationConfigurator : IRegisterAllowJITElevationConfigurator
    {
        private readonly ISystemSpecialFolderFinder _systemSpecialFolderFinder;

        public RegisterAllowJITElevationConfigurator(ISystemSpecialFolderFinder systemSpecialFolderFinder)
        {
            _systemSpecialFolderFinder = systemSpecialFolderFinder;
        }

        public static class ShorcutInfo
        {
            public const string DefaultName = "Start Dratanor JIT Elevated Access";
            public const string DefaultDescription = "Start Dratanor JIT Elevated Access";
            public const string DefaultStartMenuDirectory = "Dratanor";
        }

        public static class ACAgentInstallationtInfo
        {
            public const string BrandName = "Zendedex";
            public const string ACAgentInstallPath = @"Agents\ApplicationControl";
            public const string JITApplicationFileName = "JITModeManager.exe";
        }

        /// <summary>
        /// The subfolder under the all-users Start Menu programs folder, for example the Programs
        /// folder plus Dratanor.
        /// </summary>
        private string ShortcutDirectory => Path.Combine(_systemSpecialFolderFinder.AllUserStartMenuProgramsFolder, ShorcutInfo.DefaultStartMenuDirectory);
        public string FinalShortcutFileWithPath => Path.Combine(ShortcutDirectory, $"{ShorcutInfo.DefaultName}.lnk");

        /// <summary>
        /// Resolves to the Program Files root, then Zendedex, then Agents\ApplicationControl, then
        /// JITModeManager.exe. The root follows the process bitness chosen by the folder finder.
        /// </summary>
        public string FinalShortcutTargetWithPath => Path.Combine(
                                    _systemSpecialFolderFinder.ProgramsFilesFolder,
                                    ACAgentInstallationtInfo.BrandName,
                                    ACAgentInstallationtInfo.ACAgentInstallPath,
                                    ACAgentInstallationtInfo.JITApplicationFileName);

        public void Configure(bool allowJITElevation)
        {
            Logger.Info("ApplicationControl - JITElevation - Configuration:{0}", allowJITElevation);
            if (allowJITElevation)
                InstallShortcut();
            else
                RemoveShortcut();
        }

        private void InstallShortcut()
        {
            // An existing shortcut is left as it is, and its target is not rewritten.
            if (File.Exists(FinalShortcutFileWithPath))
                return;

            Logger.Info("ApplicationControl - JITElevation - Install Shortcut - Shortcut:{0}", FinalShortcutFileWithPath);

            // The shortcut's folder must exist before the link is written; CreateDirectory also
            // succeeds if the folder is already there.
            Directory.CreateDirectory(ShortcutDirectory);

            Shortcut.CreateShortcutToFile(FinalShortcutTargetWithPath, FinalShortcutFileWithPath, ShorcutInfo.DefaultName);
        }

        private void RemoveShortcut()
        {
            if (!File.Exists(FinalShortcutFileWithPath))
                return;

            Logger.Info("ApplicationControl - JITElevation - RemoveShortcut - Shortcut:{0}", FinalShortcutFileWithPath);

            File.Delete(FinalShortcutFileWithPath);

            // The folder is deleted only when it is not a system or special path and holds nothing
            // after the shortcut is gone.
            if (DirectoryUtil.IsASystemOrSpecialPath(ShortcutDirectory) == false && DirectoryUtil.IsEmptyPath(ShortcutDirectory))
                Directory.Delete(ShortcutDirectory);
        }
    }
}
