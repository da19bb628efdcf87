/*
 * Base of the agent's PowerShell cmdlets: its static constructor ensures agent initialisation
 * before first use, and it reads an optional item id from the session.
 */
using System;
using System.Management.Automation;
using Elderen.Diagnostics;

namespace Elderen.Agent.Automation
{
    public class BaseElderenAgentPSCmdlet : PSCmdlet
    {
        public const string PSVarName_InternalItemId = "InternalItemId";

        /// <summary>
        /// Runs once, before the first use of any derived cmdlet, so the agent resolver is ready.
        /// </summary>
        static BaseElderenAgentPSCmdlet()
        {
            ElderenAgentBase.EnsureInitialised();
        }

        public Guid? GetInternalItemId()
        {
            Guid? result = null;
            try
            {
                // A missing variable becomes an empty string, TryParse then fails and leaves
                // Guid.Empty, and the method returns null; an explicit empty Guid counts as absent
                // too.
                Guid.TryParse(SessionState.PSVariable.GetValue(PSVarName_InternalItemId)?.ToString() ?? string.Empty, out var internalItemId);
                if (internalItemId != Guid.Empty)
                {
                    result = internalItemId;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"Failed to get PS Variable \"{PSVarName_InternalItemId}\".");
            }
            return result;
        }
    }
}
