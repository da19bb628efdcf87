using System.Threading;

namespace Elderen.Agent
{
    /// <summary>
    /// An agent run by the agent host: Run is called once, on its own task, with the host's
    /// controller and a token that is cancelled when the host stops.
    /// </summary>
    public interface IElderenAgent
    {
        void Run(IAgentController controller, CancellationToken cancellationToken);
    }
}
