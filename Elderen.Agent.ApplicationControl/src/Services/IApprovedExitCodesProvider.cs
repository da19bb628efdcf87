/*
 * Looks up or checks an approved exit code for a given process ID.
 */
namespace Elderen.Agent.ApplicationControl.Services
{
    public interface IApprovedExitCodesProvider
    {
        int GetApprovedExitCode(int processId);
        bool IsApprovedExitCode(int processId, int exitCode);
    }
}
