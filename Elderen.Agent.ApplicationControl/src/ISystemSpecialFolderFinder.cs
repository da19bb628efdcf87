/*
 * Supplies the all-users Start Menu programs path and Program Files path.
 */
namespace Elderen.Agent.ApplicationControl
{
    public interface ISystemSpecialFolderFinder
    {
        string AllUserStartMenuProgramsFolder { get; }
        string ProgramsFilesFolder { get; }
    }
}
