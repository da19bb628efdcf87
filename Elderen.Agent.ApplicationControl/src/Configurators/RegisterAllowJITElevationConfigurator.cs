/*
 * Applies the just-in-time elevation part of an application-control policy. It writes the one-time
 * JIT duration, converted to seconds, into a machine policy registry key, then adds or removes an
 * all-users Start Menu shortcut to JITModeManager.exe in the agent's ApplicationControl folder.
 * The registry step catches and logs its own exceptions, so a registry failure never stops the
 * shortcut step. The shortcut step catches only a failed read of an existing shortcut's target, so
 * other file errors reach the caller. Shortcut paths are rebuilt from the two injected folder
 * finders on every property read, so they follow the current install folder.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Elderen.Data.Contracts.Agent.ApplicationControl.Policies;
using Microsoft.Win32;
using Elderen.Agent.ApplicationControl.Helpers;
using Elderen.Agent.ApplicationControl.Utils;

namespace Elderen.Agent.ApplicationControl.Configurators
{
    [Export("RegisterAllowJITElevationConfigurator", typeof(IConfigurator))]
    public class RegisterAllowJITElevationConfigurator : IRegisterAllowJITElevationConfigurator, IShorcutCreationConfigurator
    {
        readonly ISystemSpecialFolderFinder _systemSpecialFolderFinder;
        readonly IAgentInstallationFolderFinder _agentFolderFinder;

        /// <summary>
        /// Path under HKEY_LOCAL_MACHINE. It is opened writable, so the process needs rights to
        /// change values there.
        /// </summary>
        const string AmsPolicyKey = "SOFTWARE\\Policies\\Elderen\\AMS";
        const string DefaultJitDurationSecName = "DefaultJitDurationSec";

        public RegisterAllowJITElevationConfigurator(ISystemSpecialFolderFinder systemSpecialFolderFinder,
            IAgentInstallationFolderFinder agentFolderFinder)
        {
            _systemSpecialFolderFinder = systemSpecialFolderFinder;
            _agentFolderFinder = agentFolderFinder;
        }

        public string Name
        {
            get { return "JIT Elevation Shorcut Creation"; }
        }

        private string ShortcutDirectory
        {
            get
            {
                return Path.Combine(_systemSpecialFolderFinder.AllUserStartMenuProgramsFolder, "Dratanor");
            }
        }

        public string FinalShortcutFileWithPath
        {
            get { return Path.Combine(ShortcutDirectory, "Start Dratanor JIT Elevated Access.lnk"); }
        }

        public string FinalShortcutTargetWithPath
        {
            get { return Path.Combine(_agentFolderFinder.ApplicationControlFolder, "JITModeManager.exe"); }
        }

        public void Configure(ApplicationControlConfigPolicyContract configPolicyContract)
        {
            // The duration is written before the shortcut is handled. A duration failure is only
            // logged, so the shortcut is still handled.
            Configure(configPolicyContract.JITOneTimeDurationInMinutes);
            Configure(configPolicyContract.AllowJITElevation);
        }

        void Configure(int paramJITOneTimeDurationInMinutes)
        {
            try
            {
                // OpenSubKey returns null when the key is missing. The key is not created here: a
                // missing key gives a warning and nothing is written.
                using (RegistryKey amsPolicyKey = Registry.LocalMachine.OpenSubKey(AmsPolicyKey, true))
                {
                    if (amsPolicyKey == null)
                    {
                        Elderen.Diagnostics.Logger.Warning(String.Format(@"Policy key ""{0}"" doesn't exist.", AmsPolicyKey));
                        return;
                    }

                    // Minutes become seconds as a double, for example 15 minutes gives 900.
                    // RegistryKey.SetValue stores a double as a string value, because the kind is
                    // inferred from the object's type.
                    double settingDefaultJitDurationSec = TimeSpan.FromMinutes(paramJITOneTimeDurationInMinutes).TotalSeconds;
                    amsPolicyKey.SetValue(DefaultJitDurationSecName, settingDefaultJitDurationSec);
                    Elderen.Diagnostics.Logger.Info("ApplicationControl - DefaultJitDurationSec={0} has written to the registry.", settingDefaultJitDurationSec);
                }
            }
            catch (Exception ex)
            {
                Elderen.Diagnostics.Logger.Exception(ex, String.Format(@"Failed to write JIT duration to value ""{0}"" to policy key ""{1}"".", DefaultJitDurationSecName, AmsPolicyKey));
            }
        }

        /// <summary>
        /// Also public on its own: true ensures the shortcut exists and points at the current
        /// target, false removes it.
        /// </summary>
        public void Configure(bool allowJITElevation)
        {
            Elderen.Diagnostics.Logger.Info("ApplicationControl - JITElevation - Configuration:{0}", allowJITElevation);
            if (allowJITElevation)
            {
                InstallShortcut();
            }
            else
            {
                RemoveShortcut();
            }
        }

        private void InstallShortcut()
        {
            // An existing shortcut is kept only when its target equals the expected path, ignoring
            // case. If reading the target fails, currentTarget stays null, the comparison fails,
            // and the shortcut is deleted and recreated.
            if (File.Exists(FinalShortcutFileWithPath))
            {
                string currentTarget = null;
                try
                {
                    currentTarget = Shortcut.GetTargetPathOfShortcut(FinalShortcutFileWithPath);
                }
                catch (Exception ex)
                {
                    Elderen.Diagnostics.Logger.Exception(ex, "ApplicationControl - JITElevation - Failed reading existing shortcut target.");
                }

                if (String.Equals(currentTarget, FinalShortcutTargetWithPath, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                Elderen.Diagnostics.Logger.Info(
                    "ApplicationControl - JITElevation - Updating stale shortcut target. Old:{0} New:{1}",
                    currentTarget,
                    FinalShortcutTargetWithPath);
                File.Delete(FinalShortcutFileWithPath);
            }

            Elderen.Diagnostics.Logger.Info("ApplicationControl - JITElevation - Install Shortcut - Shortcut:{0}", FinalShortcutFileWithPath);

            // Creating the folder first lets the .lnk be written on a first install.
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(ShortcutDirectory);
            Shortcut.CreateShortcutToFile(
                FinalShortcutTargetWithPath,
                FinalShortcutFileWithPath,
                ShorcutInfo.DefaultDescription);
        }

        private void RemoveShortcut()
        {
            if (!File.Exists(FinalShortcutFileWithPath))
            {
                return;
            }

            Elderen.Diagnostics.Logger.Info("ApplicationControl - JITElevation - RemoveShortcut - Shortcut:{0}", FinalShortcutFileWithPath);
            File.Delete(FinalShortcutFileWithPath);

            // The folder is deleted only when DirectoryUtil reports it is not a system or special
            // path and is empty. This leaves other items placed there untouched.
            if (!DirectoryUtil.IsASystemOrSpecialPath(ShortcutDirectory) && 
                DirectoryUtil.IsEmptyPath(ShortcutDirectory))
            {
                Directory.Delete(ShortcutDirectory);
            }
        }

        /// <summary>
        /// DefaultName and DefaultStartMenuDirectory match the literals used in
        /// FinalShortcutFileWithPath and ShortcutDirectory. Changing one without the other makes
        /// them disagree. Only DefaultDescription is read in this class.
        /// </summary>
        public static class ShorcutInfo
        {
            public const string DefaultName = "Start Dratanor JIT Elevated Access";
            public const string DefaultDescription = "Start Dratanor JIT Elevated Access";
            public const string DefaultStartMenuDirectory = "Dratanor";
        }
    }
}
