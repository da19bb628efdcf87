/*
 * Installer found by install tools through RunInstaller(true); all its behaviour comes from
 * WmiProviderInstaller.
 */
using System.ComponentModel;
using Elderen.Agent.Management;

namespace Elderen.Agent.LocalSecurity.Management
{
    [RunInstaller(true)]
    public class ManagementInstaller : WmiProviderInstaller
    {
    }
}
