namespace Elderen.ServiceProcess
{
    /// <summary>
    /// Marks a service that handles session changes; the host only tests for it to set CanHandleSessionChangeEvent.
    /// </summary>
    public interface ISessionChangeService : IService
    {
    }
}
