/*
 * Gathers the computer's identity: its machine name, DNS domain name, domain or workgroup join
 * status and name, and, for domain-joined machines, the SID of the computer account. The join
 * lookup and the SID translation are each wrapped so that a failure is logged and leaves its
 * defaults in place: unknown status, an empty name and a null SID. The SID is looked up only when
 * the join lookup reports a domain join with a non-empty domain name, because it is resolved from
 * that domain name.
 */
using System;
using System.ComponentModel.Composition;
using System.Net.NetworkInformation;
using System.Security.Principal;
using Zendedex.Logging;
using Elderen.Win32;
using Elderen.Win32.Win32Native;

namespace Elderen.Agent.Inventory
{
    [Export(typeof(IComputerDomainInfoProvider))]
    public sealed class ComputerDomainInfoProvider : IComputerDomainInfoProvider
    {
        private readonly IApplicationLog _log;

        public ComputerDomainInfoProvider(IApplicationLog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public (string MachineName, NetJoinStatus DomainRole, string DomainName, string DnsDomainName,
            SecurityIdentifier ObjectSid) GetInfo()
        {
            var machineName = Environment.MachineName;
            var dnsDomainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;

            // Defaults returned when NetApi.GetDomainOrWorkgroup throws; with an unknown status
            // the SID lookup below is skipped.
            var domainRole = NetJoinStatus.NetSetupUnknownStatus;
            var domainName = string.Empty;
            SecurityIdentifier objectSid = null;

            try
            {
                var (role, name) = NetApi.GetDomainOrWorkgroup();
                domainRole = role;
                domainName = name;
            }
            catch (Exception exceptionAcquiringDomainOrWorkgroup)
            {
                _log.Exception(exceptionAcquiringDomainOrWorkgroup, "Unable to get computer domain join info.");
            }

            // MachineName + DomainName is not necessarily unique.  Resources with
            // duplicate machine names would end up sharing ResourceId / LinkId and also fail to link their containers.
            // Since Domain Joined computers have a unique SID, use that instead.
            if (domainRole == NetJoinStatus.NetSetupDomainName && !string.IsNullOrEmpty(domainName))
            {
                try
                {
                    // Computer accounts are named with a trailing "$", e.g. machine "PC01" in
                    // domain "CORP" is looked up as CORP\PC01$.
                    var qualifiedName = machineName + "$";
                    var account = new NTAccount(domainName, qualifiedName);
                    // Translate throws when the account cannot be mapped, which the catch logs;
                    // the "as" cast leaves objectSid null if anything other than a
                    // SecurityIdentifier comes back.
                    objectSid = account.Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;
                }
                catch (Exception exceptAcquiringObjectSid)
                {
                    _log.Exception(exceptAcquiringObjectSid,
                        $"Unable to get object SID for account \"{machineName}\" from domain \"{domainName}\".");
                }
            }

            return (machineName, domainRole, domainName, dnsDomainName, objectSid);
        }
    }
}
