/*
 * Starts or stops the ElderenAgent Windows service through ServiceController. A request is skipped
 * when the service is already in the target state, and each call then waits up to 60 seconds for
 * that state.
 */
using System;
using System.ComponentModel.Composition;
using System.ServiceProcess;

namespace Elderen.Agent
{
    /// <summary>
    /// Controls the agent service ("ElderenAgent") through the Service Control Manager.
    /// </summary>
    [Export(typeof(IServiceControl))]
    public class ServiceControl : IServiceControl
    {
        public const string AgentServiceName = "ElderenAgent";

        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        public void Start()
        {
            using (var sc = new ServiceController(AgentServiceName))
            {
                if (sc.Status != ServiceControllerStatus.Running)
                {
                    sc.Start();
                }
                // The wait runs even when no Start was sent, so a service that is still starting
                // is waited for; WaitForStatus throws System.ServiceProcess.TimeoutException once
                // the 60 seconds pass.
                sc.WaitForStatus(ServiceControllerStatus.Running, Timeout);
            }
        }

        public void Stop()
        {
            using (var sc = new ServiceController(AgentServiceName))
            {
                if (sc.Status != ServiceControllerStatus.Stopped)
                {
                    sc.Stop();
                }
                sc.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
            }
        }
    }
}
