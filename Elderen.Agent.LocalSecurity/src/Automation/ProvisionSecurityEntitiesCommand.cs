/*
 * Provisions local users and user groups described by client items, then reports the results as
 * events. ProcessRecord requires at least one non-empty id list. It registers interest in every id
 * and refreshes client items once if any registration returns false. Each user's raw client item
 * goes through name and RID resolution, then EnsurePassword to settle its password fields, then
 * GetComClientItem to wrap it for COM provisioning with ProvisionEx; an initial random password
 * may follow. Groups are provisioned directly. Message ids become events, and any provisioned
 * group triggers a local user inventory event.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Management.Automation;

#region Elderen
using Elderen.Agent.LocalSecurity.Interop;
#endregion

#region Elderen
using Elderen.Diagnostics;
#endregion Elderen

#region Elderen
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.LocalSecurity;
using Elderen.Data.Contracts.Agent.LocalSecurity.Services;
#endregion Elderen

#region Elderen
using Elderen.Data.Contracts.Agent.Events;
#endregion Elderen

#region Elderen
using Elderen.Serialization;
#endregion Elderen

#region Elderen
using Elderen.Agent.LocalSecurity.Services;
using Elderen.Agent.Management;
using Elderen.Agent.Security;
using System.Threading;
using System.Threading.Tasks;
using Elderen.Extensions;
using Zendedex.Data.Contracts.Agent.LocalSecurity;
using Elderen.Agent.LocalSecurity.Utils;
using Elderen.Data.Contracts.Agent.Constants;
#endregion Elderen

namespace Elderen.Agent.LocalSecurity.Automation
{
    /// <summary>
    /// Exposed to PowerShell as Invoke-LssProvisioning. No parameter is mandatory at binding time,
    /// but ProcessRecord rejects a call where both id arrays are null or empty.
    /// </summary>
    [Cmdlet("Invoke", "LssProvisioning")]
    public class ProvisionSecurityEntitiesCommand : BaseLocalSecurityAgentPSCmdlet
    {
        /// <summary>
        /// Client item ids of user resources. Each is read as a raw client item and provisioned
        /// through ProvisionEx, which may yield a message id to send.
        /// </summary>
        private Guid[] _provisionedUserIds;
        /// <summary>
        /// Client item ids of group resources. Each is read as a COM client item and provisioned
        /// through Provision; any success leads to an inventory event.
        /// </summary>
        private Guid[] _provisionedUserGroupIds;
        /// <summary>
        /// Backing field for ServerEndpoint; ProcessRecord only tests it for null.
        /// </summary>
        private string _baseUrl;

        #region Cmdlet Parameters

        [Parameter(Position = 1, Mandatory = false)]
        public Guid[] ProvisionedUserIds
        {
            get { return _provisionedUserIds; }
            set { _provisionedUserIds = value; }
        }

        [Parameter(Position = 2, Mandatory = false)]
        public Guid[] ProvisionedUserGroupIds
        {
            get { return _provisionedUserGroupIds; }
            set { _provisionedUserGroupIds = value; }
        }

        [Parameter(Position = 7, Mandatory = false)]
        public string ServerEndpoint
        {
            get { return _baseUrl; }
            set { _baseUrl = value; }
        }
        
        #endregion Cmdlet Parameters

        protected override void ProcessRecord()
        {
            if (_baseUrl == null)
            {
                CoreManagementAgent.GetAmsBaseAgentUrl();
            }

            var messageIds = new List<string>();

            // One non-empty array is enough. For example, an empty ProvisionedUserIds with
            // ProvisionedUserGroupIds = {g} passes, while null or empty arrays for both throw
            // ArgumentNullException before any client item work.
            if (ProvisionedUserIds == null || ProvisionedUserIds.Length == 0)
            {
                if (ProvisionedUserGroupIds == null || ProvisionedUserGroupIds.Length == 0)
                {
                    throw new ArgumentNullException("ProvisionedUserIds", "ProvisionedUserIds or ProvisionedUserGroupIds must be provided");
                }
            }

            var amsAgentId = CoreManagementAgent.GetAmsAgentId();
            // Only used at the end, to build the inventory when at least one group was
            // provisioned.
            var dtAgent = new LocalSecurityAgentClass();
            var cim = AgentResolver.Current.Resolve<IClientItemsManager>();

            // Ensure the user and group client items have been loaded.
            var refresh = false;
            // The |= accumulates across both loops, so a single false from RegisterInterest sets
            // refresh. For example, with three ids where only the second returns false,
            // RefreshClientItems runs once, after every id is registered and before any client
            // item is read below.
            if(ProvisionedUserIds != null)
                foreach(var resourceId in ProvisionedUserIds)
                    refresh |= !cim.RegisterInterest(resourceId);

            if(ProvisionedUserGroupIds != null)
                foreach(var resourceId in ProvisionedUserGroupIds)
                    refresh |= !cim.RegisterInterest(resourceId);

            if(refresh)
            {
                Logger.Info("LocalUser Provisioning requires client item update");
                cim.RefreshClientItems(); 
            }
            
            // Set after the first group whose Provision call returns without throwing; users never
            // set it.
            bool userGroupProvisioned = false;
            if (ProvisionedUserIds != null)
            {
                foreach (Guid provisionedUserId in ProvisionedUserIds)
                {
                    // Per-user try, so a failure on one id, including an exception thrown by
                    // EnsurePassword, is logged at the bottom of the loop and the next id still
                    // runs.
                    try
                    {
                        // Get ProvUserClientItem
                        var provResourceCI = cim.GetRawClientItem(provisionedUserId, true);

                        if (provResourceCI == null)
                        {
                            Logger.Warning("Failed to get ProvUser CI {0}", provisionedUserId);
                            continue;
                        }

                        // The as cast yields null when the inner contract is some other type. The
                        // randomization options read here decide both EnsurePassword's path and
                        // whether a random password is set later.
                        var provResourceContract = provResourceCI.InnerContract as ProvisionedUserResourceContract;

                        var passwordRandomizationOptions = provResourceContract?.InitialPasswordRandomizationOptions;
                        var userAccountLookup = AgentResolver.Current.Resolve<IUserAccountLookup>();
                        var accountNameLookup = AgentResolver.Current.Resolve<IAccountNameLookup>();
                        var rid = provResourceContract.RelativeId;
                        var name = provResourceContract.AccountName;
                        // True only when a local account lookup succeeded before provisioning,
                        // that is, the account already existed. Randomization later ANDs it with
                        // RequireChangeAuthorization, so an account first created by this
                        // provisioning never gets that flag.
                        var didAccountCheck = false;

                        // Without a name, a positive RID is used to look up the name. With a name,
                        // the RID is looked up by that name and replaces the contract's RID. A
                        // failed lookup keeps the contract values: name "" and RID 1001 with a
                        // throwing lookup leave name "", rid 1001 and didAccountCheck false.
                        if (String.IsNullOrEmpty(name))
                        {
                            if (provResourceContract.RelativeId > 0)
                            {
                                try
                                {
                                    name = accountNameLookup.GetAccountName(rid);
                                    didAccountCheck = true;
                                }
                                catch
                                {
                                    // No local account exists with provided name.
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                rid = userAccountLookup.GetRid(name);
                                didAccountCheck = true;
                            }
                            catch
                            {
                                // No local account exists with provided name.
                            }
                        }

                        IClientItem provResource = null;

                        // The local security client is needed only while EnsurePassword may
                        // request the password from the server; the using block disposes it right
                        // after.
                        using (var lssClient = LocalSecurityClient.CreateClient())
                        {
                            provResource = EnsurePassword(cim, lssClient, provResourceCI);
                        }

                        // EnsurePassword returns null when the inner contract is not an
                        // IComClientItemContract, so this cast fails and the user is skipped with
                        // a warning.
                        var provItem = provResource as IProvisionClientItem;

                        if (provItem == null)
                        {
                            Logger.Warning("Failed to get IProvisionClientItem user clientItem {0}", provisionedUserId);
                            continue;
                        }

                        // The agent id is passed in the default Guid string format. Empty or null
                        // results are dropped; other results are kept and later sent as events.
                        string messageId = provItem.ProvisionEx(amsAgentId.ToString());
                        if (!String.IsNullOrEmpty(messageId))
                        {
                            messageIds.Add(messageId);
                        }

                        // Runs after ProvisionEx so that an account created by provisioning exists
                        // and its RID can be found.
                        if (passwordRandomizationOptions != null)
                        {
                            // A RID still at 0 means the earlier lookups failed or were skipped,
                            // which is expected when provisioning just created the account, so the
                            // name from the contract is tried again.
                            if (rid == 0)
                            {
                                try
                                {
                                    rid = userAccountLookup.GetRid(provResourceContract.AccountName);
                                }
                                catch
                                {
                                    // No local account exists with the given name.
                                }
                            }

                            if (rid == 0)
                            {
                                Logger.Error($"Failed to get RID for user after provisioning was completed; Resource = {provisionedUserId}, Account Name = \"{provResourceContract.AccountName}\".  Initial random password cannot be set.");
                            }

                            // Stays null when the RID is unknown or GetProvisionType throws.
                            // Either case skips randomization in the check below.
                            string provisionType = null;
                            if (rid != 0)
                            {
                                try
                                {
                                    provisionType = AgentResolver.Current.Resolve<ILocalSecurityAgentFactory>().Create().GetProvisionType(rid);
                                }
                                catch (Exception ex)
                                {
                                    provisionType = null;
                                    Logger.Exception(ex, $"Called GetProvisionType(); Resource = {provisionedUserId}, RID = {rid}, Account Name = \"{provResourceContract.AccountName}\".  Exception occurred!");
                                    // Fall-through to continue the workflow as we aren't sure if we wanted to not set the initial password
                                    // just because we couldn't determine the provision type.
                                }
                            }

                            // All three conditions must hold. The comparison is ordinal, so it is
                            // case-sensitive: a provision type of exactly "Rotation" skips the
                            // initial random password, and any other non-null value allows it.
                            if (rid != 0 &&
                                provisionType != null &&
                                String.CompareOrdinal(provisionType, "Rotation") != 0)
                            {
                                try
                                {
                                    var randomizePasswordHandler = AgentResolver.Current.Resolve<IRandomizePasswordCommandHandler>();

                                    // The name may still be empty when only the RID was resolved.
                                    // The target id is null, and the provisioned resource id is
                                    // passed as the policy id.
                                    randomizePasswordHandler.RandomizePassword(
                                        name,
                                        rid,
                                        didAccountCheck && passwordRandomizationOptions.RequireChangeAuthorization,
                                        passwordRandomizationOptions.PasswordLength,
                                        passwordRandomizationOptions.PasswordUseUpperCase,
                                        passwordRandomizationOptions.PasswordUseLowerCase,
                                        passwordRandomizationOptions.PasswordUseNumbers,
                                        passwordRandomizationOptions.PasswordUseSymbols,
                                        null,
                                        provisionedUserId
                                    );
                                }
                                catch (Exception ex)
                                {
                                    Logger.Exception(ex, $"Called RandomizePassword(); Resource = {provisionedUserId}, Account Name = \"{provResourceContract.AccountName}\".  Exception occurred!");
                                    // Fall-through to make sure we get inventory in case this failure resulted in a RID update.
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, "Failed to provision resource {0}", provisionedUserId);
                    }
                }
            }

            // Groups use the client items manager's own GetComClientItem, not the static helper
            // below, and no password handling or message id is involved.
            if (ProvisionedUserGroupIds != null)
            {
                foreach (Guid provisionedUserGroupid in ProvisionedUserGroupIds)
                {
                    try
                    {
                        var provResourceCI = cim.GetComClientItem(provisionedUserGroupid);

                        if (provResourceCI == null)
                        {
                            Logger.Warning("Failed to get ProvUser CI {0}", provisionedUserGroupid);
                            continue;
                        }

                        var provItem = provResourceCI as IProvisionClientItem;
                        if (provItem == null)
                        {
                            Logger.Warning("Failed to get IProvisionClientItem group clientItem {0}",
                                provisionedUserGroupid);
                            continue;
                        }

                        provItem.Provision();
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, "Failed to provision group resource {0}", provisionedUserGroupid);
                        continue;
                    }

                    // Reached only when Provision did not throw, because the catch block continues
                    // to the next id.
                    userGroupProvisioned = true;
                }
            }

            // Resend account job as a part of provisioning for events to get the Remote Security Instance message placed in the message queue
            if (messageIds.Count > 0)
            {
                // Each message id becomes the EventXml of its own event. PolicyId falls back to
                // DataLoading.Default when GetInternalItemId returns null.
                foreach (var messageId in messageIds)
                {
                    var evt = new XmlEvent
                              {
                                  AgentId = amsAgentId,
                                  EventXml = messageId,
                                  TargetId = DataLoading.Default,
                                  PolicyId = GetInternalItemId() ?? DataLoading.Default
                              };
                    CoreManagementAgent.SendEvent(evt);
                }
            }

            // Users alone never trigger this event. The agent id is formatted with "B", which
            // wraps it in braces.
            if (userGroupProvisioned)
            {
                // Sent updated inventory to AMS
                var inventory = dtAgent.BuildLocalUserInventory(amsAgentId.ToString("B"));
                var evt = new XmlEvent
                          {
                              AgentId = amsAgentId,
                              EventXml = inventory,
                              TargetId = DataLoading.Default,
                              PolicyId = GetInternalItemId() ?? DataLoading.Default
                          };
                CoreManagementAgent.SendEvent(evt);
            }
        }


        /// <summary>
        /// Settles the contract's password fields before wrapping the item. With randomization
        /// options, password fields are ignored. An empty PasswordHash with a set Password throws.
        /// An empty PasswordHash with no Password wraps as is. Otherwise an encrypted password is
        /// fetched from the server, or read from the local store when hashes match. It is decrypted
        /// with the agent certificate provider, re-encrypted with the web provider, and written
        /// back onto the contract in place.
        /// </summary>
        static internal IClientItem EnsurePassword(IClientItemsManager cim, ILocalSecurity lssClient, ClientItem provResourceCI)
        {
            var provResourceContract = provResourceCI.InnerContract as ProvisionedUserResourceContract;

            if (provResourceContract.InitialPasswordRandomizationOptions != null)
            {
                // If we are randomizing the password after provisioning, there is no need to be concerned with other password logic.
                return GetComClientItem(cim, provResourceCI);
            }

            if (String.IsNullOrEmpty(provResourceContract.PasswordHash) && !String.IsNullOrEmpty(provResourceContract.Password))
            {
                throw new InvalidOperationException("Support for legacy encrypted passwords has been dropped.");
            }
            // Legacy Clients
            else if (String.IsNullOrEmpty(provResourceContract.PasswordHash))
            {
                return GetComClientItem(cim, provResourceCI);
                // Do nothing - legacy clients pull from the AMS database
            }
            // Check to see if the hash stored in AMS is the same as that in clientitem
            else 
            {
                var hash = cim.GetClientPasswordHash(provResourceContract.ItemId);
                string encryptedPassword = null;

                // A fresh request is needed when no hash is stored locally or it differs from the
                // contract's hash. For example, stored "h1" and contract "h2" trigger a request,
                // and the new password is then saved under "h2".
                if (string.IsNullOrEmpty(hash) || !provResourceContract.PasswordHash.Equals(hash))
                {
                    // request the password from the server
                    try
                    {
                        // A failure is logged and rethrown. It propagates to ProcessRecord's
                        // per-user catch, so that user is skipped entirely.
                        encryptedPassword = lssClient.RequestPassword(CoreManagementAgent.GetAmsAgentId(), provResourceContract.ItemId);
                    }
                    catch(Exception ex)
                    {
                        Logger.Exception(ex, "Failed to request password from server, exiting user provisioning");
                        throw ex;
                    }

                    // Set the clientSecret 
                    cim.SetEncryptedClientPassword(provResourceContract.ItemId, provResourceContract.PasswordHash, encryptedPassword);
                }
                else
                {
                    // Get the encrypted password from FSU store
                    encryptedPassword = cim.GetEncryptedClientPassword(provResourceContract.ItemId);
                }

                // Load the pertinent resource into the resolver 
                var encryptionProviderFactory = AgentResolver.Current.Resolve<IEncryptionProviderFactory>();
                // The encrypted password, whether fetched or cached, is decrypted with the agent
                // certificate provider. The plaintext is then stored in the contract's Password
                // field.
                var credentialAgentProvider = encryptionProviderFactory.Create(Zendedex.Data.Contracts.Agent.Constants.EncryptionProviders.AgentCertificateEncryptionProviderId);

                // Set the decrypted password in the resource
                var decryptedPassword = provResourceContract.Password = credentialAgentProvider.DecryptSecure(encryptedPassword).ToUnsecureString();

                // The plaintext is re-encrypted with the web provider. That provider's item id is
                // recorded alongside, so the contract names the provider needed to decrypt
                // EncryptedPassword.
                var passwordEncryptionProvider = encryptionProviderFactory.Create(Zendedex.Data.Contracts.Agent.Constants.EncryptionProviders.WebEncryptionProviderItemId);
                provResourceContract.EncryptedPassword = passwordEncryptionProvider.EncryptSecure(decryptedPassword);
                provResourceContract.EncryptedPasswordEncryptionProviderItemId = passwordEncryptionProvider.EncryptionProviderItemId;

                return GetComClientItem(cim, provResourceCI);
            }
        }

        /// <summary>
        /// Wraps a client item as a COM ClientItemClass. Its ids are formatted with braces, and it
        /// is built from the legacy client XML and hash. Returns null for a null item or for a
        /// contract that is not an IComClientItemContract, after logging a warning.
        /// </summary>
        internal static IClientItem GetComClientItem(IClientItemsManager cim, ClientItem clientItem)
        {
            IClientItem result = null;

            if (clientItem != null)
            {
                try
                {
                    var icomClientItem = clientItem.InnerContract as IComClientItemContract;

                    if (null == icomClientItem)
                    {
                        Logger.Warning(
                            "Request for non IComClientItemContract item: {0} type: {1}",
                            clientItem.ItemId,
                            clientItem.TypeId);

                        return result;
                    }

                    // On an MTA thread the object is built inline. Otherwise construction moves
                    // into a Task, and the caller blocks until it completes.
                    if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
                    {
                        var clientItemClass = new ClientItemClass();
                        clientItemClass.SetClientItem(
                                (IClientItemManager)cim,
                                clientItem.ItemId.ToString("B"),
                                clientItem.TypeId.ToString("B"),
                                clientItem.SubTypeId.ToString("B"),
                                clientItem.ClientClassId.ToString("B"),
                                icomClientItem.GetLegacyClientXml(),
                                clientItem.Hash);
                        result = clientItemClass;
                    }
                    else
                    {
                        var task =
                            Task.Factory.StartNew(() =>
                            {
                                Thread.CurrentThread.SetApartmentState(ApartmentState.MTA);

                                var clientItemClass = new ClientItemClass();
                                clientItemClass.SetClientItem(
                                    (IClientItemManager)cim,
                                    clientItem.ItemId.ToString("B"),
                                    clientItem.TypeId.ToString("B"),
                                    clientItem.SubTypeId.ToString("B"),
                                    clientItem.ClientClassId.ToString("B"),
                                    icomClientItem.GetLegacyClientXml(),
                                    clientItem.Hash);
                                return clientItemClass as IClientItem;
                            });

                        // Wait rethrows a faulted task's error wrapped in an AggregateException,
                        // so that exception is not handled by the UnknownDataContractException
                        // catch below.
                        task.Wait();

                        if (null != task.Exception)
                        {
                            throw task.Exception;
                        }

                        return task.Result;
                    }
                }
                catch (UnknownDataContractException ex)
                {
                    // Logged at warning level, then rethrown with throw; so the caller sees the
                    // original exception and stack.
                    Logger.Exception(ex, System.Diagnostics.TraceEventType.Warning, "Unknown data contract {0}", ex.Name);
                    throw;
                }
            }

            return result;
        }
    }
}
