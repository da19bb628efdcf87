/*
 * COM-visible front that forwards exit-code questions to the ACS service through the remoting
 * proxy from LocalAcsControlFactory. Any exception, including failures to reach the service, turns
 * into -1 or false instead of reaching the COM caller.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Elderen.Agent.ApplicationControl.Services;
using Elderen.Diagnostics;

namespace Elderen.Agent.ApplicationControl.Interop
{
    [ComVisible(true)]
    [Guid("11A84947-4684-413C-B0F7-3EC9FE88F39E")]
    // rule ignore CheckId:AC0014
    public sealed class ApprovedExitCodeCOMProvider : IApprovedExitCodeCOMProvider
    {
        private readonly ILocalAcsControl _localAcsControl;

        public ApprovedExitCodeCOMProvider()
        {
            try {
                // Passing false skips registering a client IPC channel in this process. If
                // creation throws, the field stays null and every later call fails inside its try,
                // returning -1 or false.
                _localAcsControl = LocalAcsControlFactory.GetLocalACSControl(false);
            }
            catch (Exception e) {
                Logger.Exception(e, "Failed to create ACS IPC");
            }
        }

        public int GetApprovedExitCode(int processId)
        {
            try
            {
                return _localAcsControl.GetApprovedExitCode(processId);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, TraceEventType.Verbose, "Failed to get approved exit code");
            }
            return -1;
        }

        public bool IsApprovedExitCode(int processId, int exitCode)
        {
            try
            {
                return _localAcsControl.IsApprovedExitCode(processId, exitCode);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, TraceEventType.Warning, string.Format("Failure during IsApprovedExitCode for process {0}", processId));
            }
            return false;
        }
    }
}
