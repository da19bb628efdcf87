/*
 * Writes each signed action XML as a string value named by the item's GUID under a machine-wide
 * registry key, creating the key if absent. Saving the same id again overwrites the earlier value.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Win32;
using System.Security.Principal;

namespace Elderen.Agent.ApplicationControl
{
    [Export(typeof(IDisplayXamlActionProcessorStorage))]
    public sealed class DisplayXamlActionProcessorStorage : IDisplayXamlActionProcessorStorage
    {
        private static readonly SecurityIdentifier AuthenticatedUsersSid = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);

        public void SaveDisplayXamlAction(Guid itemId, string xml)
        {
            using (RegistryKey actionKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Elderen\Agent\ApplicationControl\Actions"))
            {
                actionKey.SetValue(itemId.ToString(), xml);
            }
        }
    }
}
