namespace Elderen.ServiceProcess
{
    /// <summary>
    /// A service run by the service host (Elderen.Agent.Service), usually in a child AppDomain, so
    /// implementations are reached through a remoting proxy.
    /// </summary>
    public interface IService
    {
        void OnStart(string[] args);
    }
}
