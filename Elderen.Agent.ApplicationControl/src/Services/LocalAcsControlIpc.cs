/*
 * Remoting server object for the ACS service. Each method first requires a non-anonymous Windows
 * identity on the calling thread, then passes the work to the resolved IApprovedExitCodesProvider
 * or to ApplicationControlConfiguration.
 */
using System;
using System.Security.Principal;
using System.ServiceModel.Security;
using System.Threading;
using Elderen.Agent.ApplicationControl.Interop;
using Elderen.Agent.ApplicationControl.Models;

namespace Elderen.Agent.ApplicationControl.Services
{
    public class LocalAcsControlIpc : MarshalByRefObject, ILocalAcsControl
    {
        public int GetApprovedExitCode(int processId)
        {
            CheckSecurity();
            // The provider is resolved from AgentResolver on every call, which suits the
            // SingleCall activation that creates a new instance per call.
            return AgentResolver.Current.Resolve<IApprovedExitCodesProvider>().GetApprovedExitCode(processId);
        }

        public bool IsApprovedExitCode(int processId, int exitCode)
        {
            CheckSecurity();
            return AgentResolver.Current.Resolve<IApprovedExitCodesProvider>().IsApprovedExitCode(processId, exitCode);
        }

        public void RecordJustifcation(ACJustificationInternal justification)
        {
            CheckSecurity();
            ApplicationControlConfiguration.RecordUserJustification(justification);
        }

        void CheckSecurity(bool needAdminPowerUsers = false)
        {
            // If there is no principal, the principal is not a WindowsIdentity, or the identity is
            // anonymous, SecurityAccessDeniedException is thrown back to the remote caller.
            var windowsIdentity = Thread.CurrentPrincipal != null ? Thread.CurrentPrincipal.Identity as System.Security.Principal.WindowsIdentity : null;
            if (windowsIdentity == null || windowsIdentity.IsAnonymous)
                throw new SecurityAccessDeniedException("No Windows Principal");

            // All three public methods use the default false, so only the identity check runs. The
            // Administrators or Power Users check is never reached.
            if (needAdminPowerUsers)
            {
                var userRole = new WindowsPrincipal(windowsIdentity);
                if (!(userRole.IsInRole(WindowsBuiltInRole.Administrator) || userRole.IsInRole(WindowsBuiltInRole.PowerUser)))
                    throw new SecurityAccessDeniedException("Must be a member of Administrators or PowerUsers");
            }
        }
    }
}
