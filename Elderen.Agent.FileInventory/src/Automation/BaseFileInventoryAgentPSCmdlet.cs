/*
 * Base class for the file inventory cmdlets. Its static constructor makes sure the file inventory
 * agent is initialised before any derived cmdlet runs, and it reads an optional item id from the
 * PowerShell session.
 */
using System;
using System.Management.Automation;
using Elderen.Diagnostics;

namespace Elderen.Agent.FileInventory.Automation
{
    public class BaseFileInventoryAgentPSCmdlet : PSCmdlet
    {
        public const string PSVarName_InternalItemId = "InternalItemId";

        static BaseFileInventoryAgentPSCmdlet()
        {
            FileInventoryAgent.EnsureInitialised();
        }

        public Guid? GetInternalItemId()
        {
            Guid? result = null;
            try
            {
                Guid internalItemId;
                // An unset or unparsable variable leaves internalItemId as Guid.Empty, so the
                // result stays null.
                Guid.TryParse(SessionState.PSVariable.GetValue(PSVarName_InternalItemId)?.ToString() ?? string.Empty, out internalItemId);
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
