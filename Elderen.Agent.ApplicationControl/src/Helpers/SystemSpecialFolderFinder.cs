/*
 * Thin wrapper over Environment folder lookups: the all-users Start Menu programs and startup
 * folders, plus a Program Files folder chosen by operating system bitness.
 */
using System;
using System.ComponentModel.Composition;

namespace Elderen.Agent.ApplicationControl.Helpers
{
    [Export(typeof(ISystemSpecialFolderFinder))]
    public class SystemSpecialFolderFinder : ISystemSpecialFolderFinder
    {
        public string AllUserStartMenuProgramsFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);}
        }

        private string ProgramsFiles32Folder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86); }
        }

        private string ProgramsFiles64Folder
        {
            // ProgramW6432 holds the 64-bit Program Files path even in a 32-bit process, where
            // SpecialFolder.ProgramFiles would return the x86 folder. The special folder is used
            // only when the variable is unset.
            get { return Environment.GetEnvironmentVariable("ProgramW6432") ?? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles); }
        }

        public string ProgramsFilesFolder
        {
            // On a 32-bit operating system there is only one Program Files, which ProgramFilesX86
            // also returns.
            get { return Environment.Is64BitOperatingSystem ? ProgramsFiles64Folder : ProgramsFiles32Folder; }
        }

        public string CommonStartupFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup); }
        }
    }
}
