namespace Elderen.ServiceProcess
{
    /// <summary>
    /// Marks a service that handles power events; the host only tests for it to set CanHandlePowerEvent.
    /// </summary>
    public interface IPowerEventService : IService
    {
    }
}
