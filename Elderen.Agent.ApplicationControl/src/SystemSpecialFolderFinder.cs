/*
 * Resolves Windows special folders through Environment.GetFolderPath on each access.
 * ProgramsFilesFolder uses the 64-bit Program Files for a 64-bit process and the x86 folder
 * otherwise, so the root it returns matches the process bitness.
 */
using System;
using System.ComponentModel.Composition;

namespace Elderen.Agent.ApplicationControl
{
    [Export(typeof(ISystemSpecialFolderFinder))]
    public class SystemSpecialFolderFinder : ISystemSpecialFolderFinder
    {
        public string AllUserStartMenuProgramsFolder => Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);

        public string ProgramsFiles32Folder => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

        public string ProgramsFiles64Folder => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

        public string ProgramsFilesFolder => Environment.Is64BitProcess ? ProgramsFiles64Folder : ProgramsFiles32Folder;
    }
}
