/*
 * PowerShell cmdlet that looks up a class ID from ApplicationControlAgent, creates that COM class
 * with Activator and writes the new instance to the pipeline.
 */
using System;
using Elderen.Agent.Automation;
using System.Management.Automation;

namespace Elderen.Agent.ApplicationControl.Automation
{
    [Cmdlet(VerbsCommon.Get, "ApplicationControlConfiguration")]
    public class GetApplicationControlConfigurationCmdlet : BaseElderenAgentCmdlet
    {
        static GetApplicationControlConfigurationCmdlet()
        {
            // A static constructor runs before the first instance, so the agent is initialised
            // before ProcessRecord asks it for the ID.
            ApplicationControlAgent.EnsureInitialised();
        }

        protected override void ProcessRecord()
        {
            var configProvider = Activator.CreateInstance(Type.GetTypeFromCLSID(ApplicationControlAgent.GetConfigurationProviderId()));

            WriteObject(configProvider);
        }
    }
}
