using System;
using System.Management.Automation;

namespace Elderen.Agent.Automation
{
    public class BaseElderenAgentCmdlet : Cmdlet
    {
        /// <summary>
        /// Runs once, before the first use of any derived cmdlet, so the agent resolver is ready.
        /// </summary>
        static BaseElderenAgentCmdlet()
        {
            ElderenAgentBase.EnsureInitialised();
        }
    }
}
