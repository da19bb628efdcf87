/*
 * PowerShell cmdlet that resolves the database event processor from the agent's resolver, runs one
 * pass of ProcessEvents and writes whatever that call returns.
 */
using Elderen.Agent.ApplicationControl.Services;
using Elderen.Agent.Automation;
using System.Management.Automation;

namespace Elderen.Agent.ApplicationControl.Automation
{
    [Cmdlet(VerbsData.Send, "ApplicationControlEvents")]
    public class SendApplicationControlEventsCmdlet : BaseElderenAgentCmdlet
    {
        static SendApplicationControlEventsCmdlet()
        {
            // Initialises the agent before the resolver is first used.
            ApplicationControlAgent.EnsureInitialised();
        }

        protected override void ProcessRecord()
        {
            var eventProcessor = AgentResolver.Current.Resolve<DatabaseEventProcessor>();
            var ret = eventProcessor.ProcessEvents();
            WriteObject(ret);
        }
    }
}
