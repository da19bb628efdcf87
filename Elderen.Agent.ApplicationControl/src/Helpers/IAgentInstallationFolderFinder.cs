/*
 * Two read-only abstractions: one exposes the agent's install folders, and the other exposes
 * Windows special folders such as Program Files and the common Startup folder.
 */
namespace Elderen.Agent.ApplicationControl.Helpers
{
    public interface IAgentInstallationFolderFinder
    {
        string CoreAgentFolder { get; }
        string ApplicationControlFolder { get; }
    }

    public interface ISystemSpecialFolderFinder
    {
        string AllUserStartMenuProgramsFolder { get; }
        string ProgramsFilesFolder { get; }
        string CommonStartupFolder { get; }
    }
}
