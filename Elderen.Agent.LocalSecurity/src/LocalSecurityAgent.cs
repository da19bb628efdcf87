/*
 * Local security agent type whose EnsureInitialised runs the shared ElderenAgentBase
 * initialisation first and then a contract check whose exceptions are logged, not thrown.
 */
using Elderen.Agent.Management;
using Elderen.Diagnostics;
using System;

namespace Elderen.Agent.LocalSecurity
{
    public class LocalSecurityAgent : ElderenAgentBase
    {
        public static void EnsureInitialised()
        {
            // Exceptions from the base initialisation are not caught in this method and reach the
            // caller.
            ElderenAgentBase.EnsureInitialised();

            try
            {
                CheckDataContracts();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to get FileInventory Agent contracts");
            }
        }

        private static void CheckDataContracts()
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to get Local Security Agent contracts");
            }
        }
    }
}
