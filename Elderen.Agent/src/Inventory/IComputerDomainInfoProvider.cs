/*
 * Returns this computer's name, join status, domain names and security identifier as one tuple.
 */
using System.Security.Principal;
using Elderen.Win32.Win32Native;

namespace Elderen.Agent.Inventory
{
    public interface IComputerDomainInfoProvider
    {
        (string MachineName, NetJoinStatus DomainRole, string DomainName, string DnsDomainName,
            SecurityIdentifier ObjectSid) GetInfo();
    }
}
