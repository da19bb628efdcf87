namespace Elderen.ServiceProcess
{
    /// <summary>
    /// Marks a service that handles system shutdown; the host only tests for it to set CanShutdown.
    /// </summary>
    public interface IShutdownService : IService
    {
    }
}
