namespace Elderen.ServiceProcess
{
    /// <summary>
    /// A service that can be stopped; the host calls OnStop before it disposes the service and
    /// unloads its AppDomain.
    /// </summary>
    public interface IStoppableService : IService
    {
        void OnStop();
    }
}
