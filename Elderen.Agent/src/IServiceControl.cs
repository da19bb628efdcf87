namespace Elderen.Agent
{
    /// <summary>
    /// Starts and stops the agent service on this machine; each call returns once the service has
    /// reached the state asked for.
    /// </summary>
    public interface IServiceControl
    {
        void Start();

        void Stop();
    }
}
