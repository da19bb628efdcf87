/*
 * Converts between local account names and relative ids (RIDs) using Windows NTAccount and
 * SecurityIdentifier translation, exported under both lookup interfaces.
 */
using Elderen.Security;
using System;
using System.ComponentModel.Composition;
using System.Security.Principal;

namespace Elderen.Agent.LocalSecurity.Utils
{
    [Export(typeof(IUserAccountLookup))]
    [Export(typeof(IAccountNameLookup))]
    public sealed class UserAccountLookup : IUserAccountLookup, IAccountNameLookup
    {
        public int GetRid(string accountName)
        {
            try
            {
                // The name resolves to its SID, and GetRid takes the RID from it. Any failure,
                // such as an unknown name, is rethrown as ArgumentException with the original as
                // the inner exception.
                return ((SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier))).GetRid();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Unable to determine user RID from Account Name \"" + accountName + "\".", ex);
            }
        }

        public string GetAccountName(int LocalAccountRID)
        {
            // A RID of zero or below returns null without querying Windows.
            if (LocalAccountRID <= 0)
                return null;

            try
            {
                string accountName = null;
                // Translating "MACHINE\" gives the machine's SID, and AccountDomainSid keeps only
                // its domain part, e.g. S-1-5-21-a-b-c.
                var machineSid = ((SecurityIdentifier)new NTAccount(Environment.MachineName + @"\")
                    .Translate(typeof(SecurityIdentifier))) // S-1-5-21-<Authority>-<Authority>-<Authority>-<RID-1>
                    .AccountDomainSid
                    .Value;

                // Appending the RID forms the account SID. For example, S-1-5-21-a-b-c with RID
                // 1001 gives S-1-5-21-a-b-c-1001, which is then translated back to a name.
                accountName = new SecurityIdentifier($"{machineSid}-{LocalAccountRID}") 
                    .Translate(typeof(NTAccount))
                    .Value;

                // A result such as "HOST\name" becomes "name"; a name without a backslash is
                // returned as it stands.
                var backslashPos = accountName.IndexOf('\\');
                if (backslashPos == -1)
                    return accountName;
                else
                    accountName = accountName.Substring(backslashPos + 1);

                return accountName;
            }
            catch (Exception ex)
            {
                // Any translation failure, including an unused RID, is rethrown as
                // ArgumentException carrying the RID.
                throw new ArgumentException($"Unable to determine account name from Local Account RID {LocalAccountRID}.", ex);
            }
        }
    }
}
