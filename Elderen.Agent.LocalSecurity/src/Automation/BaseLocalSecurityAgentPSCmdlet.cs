/*
 * Base class for the agent's PowerShell cmdlets. Its static constructor initialises the local
 * security agent once, before any derived cmdlet runs. GetInternalItemId lets a cmdlet read an
 * optional item GUID that the host may place in a session variable.
 */
using System;
using System.Management.Automation;
using Elderen.Diagnostics;

namespace Elderen.Agent.LocalSecurity.Automation
{
    public class BaseLocalSecurityAgentPSCmdlet : PSCmdlet
    {
        static BaseLocalSecurityAgentPSCmdlet()
        {
            try
            {
                // Any exception is swallowed here, so a failed initialisation does not stop the
                // cmdlet type from loading.
                LocalSecurityAgent.EnsureInitialised();
            }
            catch (Exception)
            {
            }
        }

        public const string PSVarName_InternalItemId = "InternalItemId";
        public Guid? GetInternalItemId()
        {
            var interalId = default(Guid?);
            try
            {
                var internalIdStr = SessionState.PSVariable.GetValue(PSVarName_InternalItemId)?.ToString() ?? string.Empty;
                // A missing or unparsable variable becomes Guid.Empty, and so does an all-zero
                // GUID; each of these returns null.
                Guid.TryParse(internalIdStr, out var internalIdGuid);
                if (internalIdGuid != Guid.Empty)
                {
                    interalId = internalIdGuid;
                }
            }
            catch (Exception ex)
            {
                // Read failures are logged and give null rather than stopping the cmdlet.
                Logger.Exception(ex, "Failed to get PS Variable \"InternalItemId\".");
            }
            return interalId;
        }
    }
}
