/*
 * Signals a named global event so that a refresh is requested, then writes a boolean to the
 * pipeline. It writes true when the event was opened and set, and false when the event is absent
 * or any other error was logged.
 */
using System;
using System.Management.Automation;
using Elderen.Diagnostics;
using Elderen.Agent.Automation;
using System.Threading;
using System.Security.AccessControl;

namespace Elderen.Agent.ApplicationControl.Automation
{
    [Cmdlet(VerbsCommon.Set, "AcsConfigChanged")]
    public class SetAcsConfigChangedCmdlet : BaseElderenAgentCmdlet
    {
        static SetAcsConfigChangedCmdlet()
        {
            ApplicationControlAgent.EnsureInitialised();
        }

        protected override void ProcessRecord()
        {
            var eventSet = false;

            try
            {
                // The Modify right is enough to call Set, and the handle is closed as soon as it
                // has been signalled.
                using (EventWaitHandle eventWaitHandle = EventWaitHandle.OpenExisting(@"Global\AtrsASRefresh", EventWaitHandleRights.Modify))
                {
                    eventWaitHandle.Set();
                }
                // Only reached when OpenExisting and Set both succeed.
                eventSet = true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // This is just the event not existing. Driver isn't running.
            }
            catch (Exception e)
            {
                Logger.Exception(e, "Failed to signal ACS Refresh");
            }

            WriteObject(eventSet);
        }
    }
}
