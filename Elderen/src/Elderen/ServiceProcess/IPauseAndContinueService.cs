namespace Elderen.ServiceProcess
{
    /// <summary>
    /// Marks a service that handles pause and continue; the host only tests for it to set CanPauseAndContinue.
    /// </summary>
    public interface IPauseAndContinueService : IService
    {
    }
}
