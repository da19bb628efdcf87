/*
 * Hosts the agents of the service. OnStart sets up console logging, reads the agent types listed
 * in the registry, builds the host and the process-wide AgentResolver, and resolves the
 * controller. It then opens the local control endpoint, creates each registry-listed agent and
 * each keyed IElderenAgent registration, and runs each agent on its own long-running task. Every
 * task shares one cancellation source. OnStop undoes the registrations, cancels that source and
 * waits at most StopTimeout for the tasks. Dispose then releases the host, the log writer and the
 * logger factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceModel;
using Elderen.Agent.Services;
using Elderen.Diagnostics;
using Elderen.ServiceProcess;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace Elderen.Agent
{
    /// <summary>
    /// The agent host that Elderen.Agent.Service creates by name in a child AppDomain. It runs each
    /// agent listed under HKLM\SOFTWARE\Elderen\Agent\Agents (value name = agent type full name,
    /// value data = assembly name) and each MEF-exported IElderenAgent on its own task, and cancels
    /// them on stop.
    /// </summary>
    public sealed class AgentService : MarshalByRefObject, IStoppableService, IDisposable
    {
        public const string AgentsKeyName = @"SOFTWARE\Elderen\Agent\Agents";

        /// <summary>
        /// Bound on how long OnStop waits for agents to return after cancellation; agents still
        /// running after it are left behind with a warning.
        /// </summary>
        private static readonly TimeSpan StopTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Single token handed to every agent's Run; cancelled once in OnStop and disposed in
        /// Dispose.
        /// </summary>
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private readonly List<Task> _agentTasks = new List<Task>();
        private IHost _host;
        private ServiceHost _localControlHost;
        private ILoggerFactory _loggerFactory;
        private ClientProfileLogger _logWriter;

        public void OnStart(string[] args)
        {
            _loggerFactory = LoggerFactory.Create(logging => logging.AddConsole());
            // The writer is kept in a field so Dispose can stop it, and can clear the global
            // Logger.Writer only while it is still this instance.
            Logger.Writer = _logWriter = new ClientProfileLogger(_loggerFactory, "ElderenAgent");
            Logger.Info("Agent service starting");

            // The agent assemblies are loaded first, so the environment registers their exports.
            var agentTypes = LoadAgentTypes();

            // The builder's service collection is handed to the resolver as well, so later callers
            // can copy its registrations.
            var builder = AgentEnvironment.Initialize();
            _host = builder.Build();
            AgentResolver.Initialize(_host.Services, builder.Services);

            // Stays null if resolution throws; start-up continues, and the null controller is
            // passed to the local control endpoint and to every agent.
            IAgentController controller = null;
            try
            {
                controller = AgentResolver.Current.Resolve<IAgentController>();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to create the agent controller");
            }

            // The as-cast yields null when the resolved controller is not an AgentController.
            _localControlHost = LocalControl.Serve(AgentResolver.Current, controller as AgentController);

            var agents = new List<IElderenAgent>();
            foreach (var type in agentTypes)
            {
                try
                {
                    // A failed resolve or a failed cast is logged and only that agent is skipped;
                    // the rest still start.
                    agents.Add((IElderenAgent)AgentResolver.Current.Resolve2(type));
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed to create agent {0}", type.FullName);
                }
            }
            // MEF-exported agents, e.g. [Export("ConfigurationAgent", typeof(IElderenAgent))], are
            // registered under their contract names.
            foreach (var exportName in builder.Services.Where(d => d.ServiceType == typeof(IElderenAgent) && d.IsKeyedService).Select(d => d.ServiceKey))
            {
                try
                {
                    // Each keyed IElderenAgent registration is resolved by its key;
                    // GetRequiredKeyedService throws when it cannot create one, and that is logged
                    // per key.
                    agents.Add(_host.Services.GetRequiredKeyedService<IElderenAgent>(exportName));
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed to create agent {0}", exportName);
                }
            }

            // OnStop undoes these three in reverse order: callback host first, then COM class
            // objects, then management providers.
            Management.ManagementProviders.Register(typeof(Management.ManagementAgent).Assembly);
            Interop.ComClassObjects.Register(AgentResolver.Current);
            Services.AgentRegistration.AgentRegistrationCallbackHost.Start(AgentResolver.Current);

            foreach (var agent in agents)
            {
                // Each iteration captures its own agent. Run is called synchronously inside the
                // task, so LongRunning asks the scheduler for a dedicated thread rather than
                // holding a pool thread for the agent's lifetime.
                _agentTasks.Add(Task.Factory.StartNew(() => RunAgent(agent, controller), TaskCreationOptions.LongRunning));
            }

            (controller as AgentController)?.RefreshApplicablePolicies();
        }

        public void OnStop()
        {
            Logger.Info("Agent service stopping");
            Services.AgentRegistration.AgentRegistrationCallbackHost.Stop();
            Interop.ComClassObjects.Revoke();
            Management.ManagementProviders.Unregister();
            // Cancelling before waiting lets each agent's Run see the token and return; RunAgent
            // catches agent exceptions, so WaitAll sees completed tasks rather than faulted ones.
            _cancellation.Cancel();
            if (!Task.WaitAll(_agentTasks.ToArray(), StopTimeout))
            {
                Logger.Warning("Not every agent stopped within {0}", StopTimeout);
            }
            // The local control endpoint is closed only after the agents have returned or the
            // timeout has elapsed.
            LocalControl.Close(_localControlHost);
            Logger.Info("Agent service stopped");
        }

        public void Dispose()
        {
            // Abort drops the endpoint at once without a graceful close; the null checks let
            // Dispose run even when OnStart stopped early.
            _localControlHost?.Abort();
            _host?.Dispose();
            if (_logWriter != null)
            {
                // The writer's dispatch loop holds a thread-pool thread until it is stopped.
                if (Logger.Writer == _logWriter)
                {
                    // Only this instance is removed, so a writer installed elsewhere stays in
                    // place.
                    Logger.Writer = null;
                }
                _logWriter.Stop(false);
            }
            _loggerFactory?.Dispose();
            _cancellation.Dispose();
        }

        /// <summary>
        /// The host keeps its proxy for as long as it runs the service.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting lifetime service never expires this object, so the
            // host's cross-AppDomain proxy stays valid.
            return null;
        }

        private void RunAgent(IElderenAgent agent, IAgentController controller)
        {
            var name = agent.GetType().FullName;
            try
            {
                Logger.Info("Agent {0} started", name);
                // Runs on this task's thread until the agent returns; a thrown exception is logged
                // below, so the task itself completes normally.
                agent.Run(controller, _cancellation.Token);
                Logger.Info("Agent {0} returned", name);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Agent {0} failed", name);
            }
        }

        /// <summary>
        /// An agent whose type or assembly does not load is logged and left out.
        /// </summary>
        private static List<Type> LoadAgentTypes()
        {
            var types = new List<Type>();
            // Opened read-only; a missing key yields null and an empty list.
            using (var agentsKey = Registry.LocalMachine.OpenSubKey(AgentsKeyName, false))
            {
                if (agentsKey == null)
                {
                    Logger.Warning("No agents are listed: HKLM\\{0} is missing", AgentsKeyName);
                    return types;
                }

                foreach (var agentName in agentsKey.GetValueNames())
                {
                    // Builds an assembly-qualified name, e.g. value name My.Agents.FooAgent with
                    // data My.Agents gives "My.Agents.FooAgent, My.Agents".
                    var typeName = string.Format("{0}, {1}", agentName, agentsKey.GetValue(agentName));
                    try
                    {
                        // throwOnError true makes an unloadable type throw, so it is logged
                        // instead of being added as null.
                        types.Add(Type.GetType(typeName, true));
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, "Failed to load agent {0}", typeName);
                    }
                }
            }
            return types;
        }
    }
}
