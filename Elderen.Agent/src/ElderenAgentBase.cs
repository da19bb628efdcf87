using System;
using System.Threading;
using Elderen.Agent.Management;
using Elderen.Diagnostics;

namespace Elderen.Agent
{
    /// <summary>
    /// Base of the agents listed under HKLM\SOFTWARE\Elderen\Agent\Agents: the host calls Run on
    /// the agent's own task, and OnRun does the agent's work until the token is cancelled.
    /// </summary>
    public abstract class ElderenAgentBase : IElderenAgent
    {
        protected IAgentController Controller { get; private set; }

        protected CancellationToken CancellationToken { get; private set; }

        /// <summary>
        /// Sets up the agent environment and its resolver once per AppDomain; failures are logged.
        /// </summary>
        public static void EnsureInitialised()
        {
            try
            {
                if (!AgentResolver.IsInitialized)
                {
                    var builder = AgentEnvironment.Initialize();
                    AgentResolver.Initialize(builder.Build().Services, builder.Services);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to initialise the agent environment");
            }
        }

        /// <summary>
        /// Sets the agent up (the WMI providers of its assembly) and runs OnRun.
        /// </summary>
        public void Run(IAgentController controller, CancellationToken cancellationToken)
        {
            Controller = controller;
            CancellationToken = cancellationToken;
            ManagementProviders.Register(GetType().Assembly);
            OnRun();
        }

        /// <summary>
        /// The agent's work; an agent without work of its own returns at once.
        /// </summary>
        protected virtual void OnRun()
        {
        }
    }
}
