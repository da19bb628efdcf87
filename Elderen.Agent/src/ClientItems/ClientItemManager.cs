/*
 * Keeps a local database cache of client items keyed by GUID, keeps it in step with a server
 * service, and hands cached items to COM callers as ClientItemClass objects. A lookup accepts a
 * stored item only when its client and server hashes match and the signature verifier approves it;
 * on a miss it can fetch the item from the server and store it, or else register interest in it. A
 * refresh reads the local hashes, asks the server for digests, writes the changed hashes, then
 * fetches every item the database flags as needing an update, notifies the COM objects through
 * OnModify and raises ClientItemsChanged. COM objects are created on MTA threads, so calls
 * arriving on other apartments are handed to a thread-pool Task and awaited. The database file is
 * named after Server or, when that is empty, the attached platform id, and an older file name is
 * copied over once if present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;

using Zendedex.Attributes;

using Elderen.Agent.Extensions;
using Elderen.Agent.Management;
using Elderen.Agent.Security.Cryptography.Algorithms;
using Elderen.Agent.Util;

using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;

using Elderen.Diagnostics;
using Elderen.Serialization;
using OperationContext = System.ServiceModel.OperationContext;

namespace Elderen.Agent.ClientItems
{
    /// <summary>
    /// Exported through MEF as IClientItemsManager and visible to COM with an auto-dual class
    /// interface. It implements both the managed interface and the COM IClientItemManager, whose
    /// explicit members parse string ids into Guids and turn outcomes into UaClResult codes.
    /// </summary>
    [Export(typeof(IClientItemsManager))]
    [ComVisible(true), 
     ClassInterface(ClassInterfaceType.AutoDual),
     ExportClassFactoryType(ExportClassFactoryType.PerUser)]
    public class ClientItemManager : IClientItemsManager, IClientItemManager
    {
        /// <summary>
        /// Name that the cache file is keyed on. Changing it drops _clientDb, so the next ClientDb
        /// access opens the file for the new value.
        /// </summary>
        private string _server;
        /// <summary>
        /// Created lazily by ClientDb; null means not opened yet or invalidated by the Server
        /// setter.
        /// </summary>
        private ClientItemDatabase _clientDb;

        /// <summary>
        /// Resolved once in the constructor; every cache lookup's signature check goes through it.
        /// </summary>
        private readonly IClientItemSignatureVerifier _clientItemSignatureVerifier;

        /// <summary>
        /// The static constructor hooks the resolver once per AppDomain, before any instance
        /// exists, so client item contracts defined in other assemblies can be deserialized.
        /// </summary>
        static ClientItemManager()
        {
            SerializationFactory.DataContractResolve += SerializationFactoryDataContractResolve;
        }

        /// <summary>
        /// Picks an assembly by substring match on the contract namespace, testing the cases in
        /// order so the first match wins; a namespace holding both "/Wsus" and "/FileInventory"
        /// loads the FileInventory assembly. Returns false and loads nothing when no case matches,
        /// and true after loading otherwise.
        /// </summary>
        private static bool SerializationFactoryDataContractResolve(DataContractResolveEventArgs args)
        {
            string assemblyToLoad = null;
            var theNamespace = args.QualifiedName.Namespace;

            if (theNamespace.Contains("/FileInventory"))
            {
                assemblyToLoad = "Elderen.Data.Contracts.Agent.FileInventory";
            }
            else if (theNamespace.Contains("/dc/Scap/") ||
                theNamespace.Contains("/SecurityAnalysis"))
            {
                assemblyToLoad = "Elderen.Data.Contracts.Agent.SecurityAnalysis";
            }
            else if (theNamespace.Contains("/ApplicationControl"))
            {
                assemblyToLoad = "Elderen.Data.Contracts.Agent.ApplicationControl";
            }
            else if (theNamespace.Contains("/LocalSecurity"))
            {
                assemblyToLoad = "Elderen.Data.Contracts.Agent.LocalSecurity";
            }
            else if (theNamespace.Contains("/RDPMonitor"))
            {
                assemblyToLoad = "Zendedex.Data.Contracts.Agent.RDPMonitor";
            }
            else if (theNamespace.Contains("/Wsus"))
            {
                assemblyToLoad = "Elderen.Data.Contracts.Agent.Wsus";
            }

            // assemblyToLoad is still null here when no branch matched.
            if (string.IsNullOrWhiteSpace(assemblyToLoad))
            {
                return false;
            }

            // Explicit loading is necessary to ensure that the correct assembly is loaded, rather than relying on AssemblyResolve event to do so.
            Assembly.Load(new AssemblyName(string.Format("{0}, version=8.0.0.0, culture=neutral, publicKeyToken=3420A39ADC2862CD, processorArchitecture=MSIL", assemblyToLoad)));
            // Returning true tells SerializationFactory the contract's assembly is now loaded.
            // Assembly.Load throws when it cannot find the assembly, so that failure propagates
            // instead of producing false.
            return true;
        }

        /// <summary>
        /// AgentResolver.Current must already be set up when COM or MEF creates an instance, or
        /// construction fails here.
        /// </summary>
        public ClientItemManager()
        {
            _clientItemSignatureVerifier = AgentResolver.Current.Resolve<IClientItemSignatureVerifier>();
        }

        ~ClientItemManager()
        {
        }

        /// <summary>
        /// Setting the same non-empty value is a no-op and keeps the open database. Any other
        /// value, including null or empty, clears _clientDb: Server "A" then "A" keeps the
        /// database, then "B" forces a reopen.
        /// </summary>
        public string Server 
        { 
            get
            {
                return _server;
            }
            set
            {
                if(!string.IsNullOrEmpty(_server) && _server.Equals(value))
                {
                    return; //Already set to this value
                }
                _server = value;
                _clientDb = null;
            }
        }

        /// <summary>
        /// GetDatabaseLocation may set Server itself, which nulls _clientDb. That happens before
        /// the assignment here, so the new database survives. Throws when Server is empty and no
        /// platform is attached.
        /// </summary>
        internal ClientItemDatabase ClientDb
        {
            get
            {
                if(_clientDb == null)
                {
                    _clientDb = new ClientItemDatabase(GetDatabaseLocation());
                }
                return _clientDb;
            }
        }

        /// <summary>
        /// Raised by NotifyClientItemsUpdated after UpdateNeededClientItems has fetched at least
        /// one item.
        /// </summary>
        public event ClientItemsChangedEventHandler ClientItemsChanged;

        /// <summary>
        /// new Guid throws FormatException for a malformed id. The lookup does not contact the
        /// server, so a miss registers interest and returns E_UAC_ITEM_NOTFOUND.
        /// </summary>
        int IClientItemManager.GetClientItem(string itemId, out IClientItem clientItem)
        {
            clientItem = GetComClientItem(new Guid(itemId));

            return clientItem != null ? (int)UaClResult.E_OK : (int) UaClResult.E_UAC_ITEM_NOTFOUND;
        }
        
        /// <summary>
        /// Refreshes the whole category; any failure propagates as an exception, otherwise the
        /// result is E_OK whatever was fetched.
        /// </summary>
        int IClientItemManager.RefreshClientItemType(string typeId)
        {
            RefreshClientItems(new Guid(typeId));

            return (int)UaClResult.E_OK;
        }

        /// <summary>
        /// The subtype id is parsed but ignored by the called overload, which refreshes the whole
        /// category.
        /// </summary>
        [Obsolete]
        int IClientItemManager.RefreshClientItemSubType(string typeId, string subtypeId)
        {
            RefreshClientItems(new Guid(typeId), new Guid(subtypeId));

            return (int)UaClResult.E_OK;
        }
        
        /// <summary>
        /// Maps outcomes to codes: true gives E_OK, false gives S_FALSE, and any exception,
        /// including a malformed id, gives E_UAC_ITEM_INCOMPLETE.
        /// </summary>
        int IClientItemManager.RegisterInterest(string itemId)
        {
            try
            {
                if (!RegisterInterest(new Guid(itemId)))
                    return (int)UaClResult.S_FALSE;
            }
            catch (Exception)
            {
                return (int)UaClResult.E_UAC_ITEM_INCOMPLETE;
            }

            return (int)UaClResult.E_OK;
        }

        int IClientItemManager.Purge(DateTime interestOlderThan)
        {
            return 0;
        }

        int IClientItemManager.Flush()
        {
            return 0;
        }

        public bool IsInUpdate
        {
            get { return false; }
        }

        /// <summary>
        /// Defaults allowUpdate to false, so a miss does not contact the server but registers
        /// interest in the item instead.
        /// </summary>
        public IClientItem GetComClientItem(Guid itemId)
        {
            return GetComClientItem(itemId, false);
        }

        /// <summary>
        /// A miss is logged and null is still passed on, which yields null.
        /// </summary>
        public IClientItem GetComClientItem(Guid itemId, bool allowUpdate)
        {
            var clientItem = GetRawClientItem(itemId, allowUpdate);

            if (clientItem == null)
            {
                Logger.Info("Request for unknown Com Client Item {0}", itemId);
            }

            return GetComClientItem(clientItem, allowUpdate);
        }

        /// <summary>
        /// Wraps a cached item as a COM ClientItemClass built from its legacy XML and hash. Returns
        /// null for a null item or for a contract that is not IComClientItemContract.
        /// </summary>
        internal IClientItem GetComClientItem(ClientItem clientItem, bool allowUpdate = true)
        {
            IClientItem clItem = null;
            if (clientItem != null)
            {
                try
                {
                    var contract = clientItem.InnerContract as IComClientItemContract;

                    if (contract == null)
                    {
                        Logger.Warning("Request for non IComClientItemContract item: {0} type: {1}", clientItem.ItemId, clientItem.TypeId);
                    }
                    else
                    {
                        //If this is a MTA Thread, use it to Create the ClientItem directly.  Otherwise utilize Task.Factory to tunnel the call into an MTA thread
                        if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
                        {
                            //The ClientItemClass must be created from an MTA Thread !!!!
                            var ci = new ClientItemClass();
                            // Each id goes to COM as a braced string produced by ToString("B").
                            ci.SetClientItem(this, clientItem.ItemId.ToString("B"), clientItem.TypeId.ToString("B"), 
                                            clientItem.SubTypeId.ToString("B"), clientItem.ClientClassId.ToString("B"), 
                                            contract.GetLegacyClientXml(), clientItem.Hash);
                            clItem = ci;
                        }
                        else
                        {
                            // The default scheduler runs this on a thread-pool thread, which is
                            // MTA, and the caller blocks until the object is created.
                            var task = Task.Factory.StartNew(CreateMtaClientItem, clientItem);
                            task.Wait();

                            if (task.Exception != null)
                            {
                                throw task.Exception;        
                            }

                            return task.Result;
                        }
                    }
                }
                catch (UnknownDataContractException udce)
                {
                    // Unknown contracts are logged as warnings and rethrown to the caller; other
                    // exceptions propagate without logging.
                    Logger.Exception(udce, TraceEventType.Warning, "Unknown data contract {0}", udce.Name);
                    throw;
                }
            }

            return clItem;
        }

        /// <summary>
        /// Method exists to support <see cref="GetComClientItem(Guid)"/>
        /// </summary>
        /// <param name="clientItemRaw"></param>
        /// <returns></returns>
        private IClientItem CreateMtaClientItem(object clientItemRaw)
        {
            // Runs only as a Task body from GetComClientItem, which has already checked that
            // InnerContract is an IComClientItemContract, so the direct cast below is expected to
            // succeed.
            Thread.CurrentThread.SetApartmentState(ApartmentState.MTA);

            var clientItem = (ClientItem) clientItemRaw;
            var contract = (IComClientItemContract)clientItem.InnerContract;

            var ci = new ClientItemClass();
            ci.SetClientItem(this, clientItem.ItemId.ToString("B"), clientItem.TypeId.ToString("B"), clientItem.SubTypeId.ToString("B"), clientItem.ClientClassId.ToString("B"), contract.GetLegacyClientXml(), clientItem.Hash);
            return ci;
        }

        /// <summary>
        /// Method exists to support UpdateClientItems(category, subcategory)
        /// </summary>
        /// <param name="clientItemRaw"></param>
        /// <returns></returns>
        private IClientItem CreateAndNotifyUpdate(object clientItemRaw)
        {
            // Task body for NotifyUpdate's non-MTA path. It builds the COM object and calls
            // OnModify on the new thread, so the notification happens in the same apartment that
            // created it.
            Thread.CurrentThread.SetApartmentState(ApartmentState.MTA);

            var clientItem = (ClientItem)clientItemRaw;
            var contract = clientItem.InnerContract as IComClientItemContract;

            var ci = new ClientItemClass();
            ci.SetClientItem(this, clientItem.ItemId.ToString("B"), clientItem.TypeId.ToString("B"), clientItem.SubTypeId.ToString("B"), clientItem.ClientClassId.ToString("B"), contract.GetLegacyClientXml(), clientItem.Hash);

            // A NotImplementedException from OnModify is treated as the item not caring; any other
            // exception faults the task and reaches NotifyUpdate.
            var notify = ci as IClientItemNotifyEx;

            //Notify this clientIem that it has been Modified
            if (notify != null)
            {
                try
                {
                    notify.OnModify(this);
                }
                catch (NotImplementedException)
                {
                }
            }

            return ci;
        }


        /// <summary>
        /// Method exists to support COM RegisterInterest()
        /// </summary>
        /// <param name="clientItemRaw"></param>
        /// <returns></returns>
        private IClientItem CreateAndNotifyRegisterInterest(object clientItemRaw)
        {
            // Task body for RegisterInterest's non-MTA path; same as CreateAndNotifyUpdate but
            // calls OnRegisterInterest.
            Thread.CurrentThread.SetApartmentState(ApartmentState.MTA);

            var clientItem = (ClientItem)clientItemRaw;
            var contract = (IComClientItemContract)clientItem.InnerContract;

            var ci = new ClientItemClass();
            ci.SetClientItem(this, clientItem.ItemId.ToString("B"), clientItem.TypeId.ToString("B"), clientItem.SubTypeId.ToString("B"), clientItem.ClientClassId.ToString("B"), contract.GetLegacyClientXml(), clientItem.Hash);

            var notify = ci as IClientItemNotifyEx;

            //Notify this clientIem that interest has been registered
            if (notify != null)
            {
                try
                {
                    notify.OnRegisterInterest(this);
                }
                catch (NotImplementedException)
                {
                }
            }

            return ci;
        }

        /// <summary>
        /// Managed callers get allowUpdate true, so a miss is fetched from the server.
        /// </summary>
        public ClientItem GetRawClientItem(Guid itemId)
        {
            return GetRawClientItem(itemId, true);
        }

        /// <summary>
        /// Registering interest only when allowUpdate is false matters. RegisterInterest calls back
        /// into GetRawClientItem with allowUpdate true, so the two cannot recurse into each other.
        /// With allowUpdate true, a second miss is only logged.
        /// </summary>
        public ClientItem GetRawClientItem(Guid itemId, bool allowUpdate)
        {
            Guid? guidType;
            // guidType comes from the first lookup and may stay null when no row exists, which the
            // log shows as Guid.Empty.
            ClientItem ci = LookupClientItem(itemId, out guidType);

            //Attempt to Update
            if (ci == null && allowUpdate)
            {
                Logger.Info(String.Format("Attempting to update client item {0} type {1}", itemId, guidType ?? Guid.Empty));
                UpdateClientItems(new List<Guid>() { itemId });

                //Repeat Lookup
                ci = LookupClientItem(itemId, out guidType);
            }

            //Tell the update service we are interested in this item (e.g. RegisterInterest)
            if (ci == null)
            {
                Logger.Info(String.Format("Hit unknown Client Item {0}", itemId));

                if (!allowUpdate)
                {
                    //Tell the update service we are interested in this item
                    RegisterInterest(itemId);
                }
            }

            return ci;
        }

        /// <summary>
        /// Returns an item only when a row exists, its client and server hashes match ordinally,
        /// and the signature is valid. Client hash "abc" against server "abd" gives null with a
        /// trace message.
        /// </summary>
        private ClientItem LookupClientItem(Guid itemId, out Guid? guidType)
        {            
            ClientItem ci = null;
            Guid? categoryId;
            Guid? subCategoryId;
            string clientHash;
            string serverHash;
            string clientXml;
            string detachedSignaturesXml;

            if (ClientDb.TryLookupClientItem(itemId, out guidType, out categoryId, out subCategoryId, out clientHash, out serverHash, out clientXml, out detachedSignaturesXml))
            {
                if (String.Compare(clientHash, serverHash, StringComparison.Ordinal) == 0)
                {
                    if (IsValidClientItem(itemId, clientXml, detachedSignaturesXml))
                    {
                        // The .Value calls expect the database to fill type and category ids for
                        // any row it finds. The item carries the server hash, which equals the
                        // client hash here.
                        ci = new ClientItem(itemId, guidType.Value, categoryId.Value, subCategoryId.Value, clientXml, serverHash);
                    }
                }
                else
                {
                    Logger.Trace(String.Format("Client item {0} is present in the db, but the server and client hashes don't match.", itemId));
                }
            }

            return ci;
        }

        /// <summary>
        /// Delegates entirely to the resolved verifier, with the detached signatures passed
        /// alongside the XML.
        /// </summary>
        public bool IsValidClientItem(Guid itemId, string strXml, string detachedSignaturesXml)
        {
            return _clientItemSignatureVerifier.IsValidClientItem(itemId, strXml, detachedSignaturesXml);
        }

        /// <summary>
        /// A null or empty list returns an empty list without a server call. Items are requested
        /// batch by batch via Chunk(100). Each batch is stored before the next request, so a
        /// failure in a later batch leaves the earlier batches saved. Any exception is rethrown as
        /// a plain Exception whose message carries the original and inner messages.
        /// </summary>
        private ICollection<ClientItem> UpdateClientItems(List<Guid> items)
        {
            if ((items == null) || (items.Count == 0))
            {
                return new List<ClientItem>();
            }

            // A scope built from a null OperationContext clears the ambient WCF context for the
            // proxy calls inside it, so they do not run under the context of an incoming call.
            using (var loc = new OperationContextScope((OperationContext) null))
            {
                try
                {
                    List<ClientItem> cis = new List<ClientItem>();
                    foreach (var batch in items.Chunk(100))
                    {
                        var cs = Services.ClientItems.ClientItemsProxy.GetClientItems(batch.ToArray());
                        ClientDb.SetClientItems(cs, true);
                        cis.AddRange(cs);
                    }
                    // Notifications start only after every batch is stored, so an OnModify handler
                    // sees the whole update in the database.
                    foreach (var ci in cis)
                    {
                        NotifyUpdate(ci);
                    }
                    return cis;
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to RefreshClientItemType: " + ex.Message + "\nInner:" + (ex.InnerException != null ? ex.InnerException.Message : ""));
                }
            }
        }

        /// <summary>
        /// Returns true when the contract has no COM interface, when OnModify ran or threw
        /// NotImplementedException, or when the MTA task finished. Returns false on an MTA thread
        /// when the created object lacks IClientItemNotifyEx, or after any exception. Exceptions
        /// are logged, not rethrown, and UpdateClientItems ignores the result.
        /// </summary>
        private bool NotifyUpdate(ClientItem ci)
        {
            try
            {
                //Not all ClientItems implement a COM interface...but must expose an implemented IComClientItemContract in order to do so
                if (ci.InnerContract is IComClientItemContract)
                {
                    if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
                    {
                        var notify = GetComClientItem(ci, false) as IClientItemNotifyEx;
                        if (notify != null)
                        {
                            try
                            {
                                notify.OnModify(this);
                                return true;
                            }
                            catch (NotImplementedException)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Off an MTA thread, the task both creates the COM object and calls
                        // OnModify there.
                        var task = Task.Factory.StartNew(CreateAndNotifyUpdate, ci);
                        task.Wait();

                        if (task.Exception != null)
                        {
                            throw task.Exception;
                        }

                        return true;
                    }
                }
                else
                {
                    return true; //Not all Client Items expose a COM interface..
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to notify Modify for CI {0} ", ci.ItemId);
            }

            return false;
        }

        /// <summary>
        /// Guid.Empty selects every category. Each overload opens its own null-context scope, so
        /// the nesting here only repeats the clearing.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public ICollection<ClientItem> RefreshClientItems()
        {
            using (var loc = new OperationContextScope((OperationContext)null))
            {
                return RefreshClientItems(Guid.Empty);
            }
        }

        /// <summary>
        /// The subcategory is only logged, and the whole category is refreshed.
        /// </summary>
        [Obsolete("Use RefreshClientItems w/ no params or Empty Guid set as categoryId")]
        public ICollection<ClientItem> RefreshClientItems(Guid categoryId, Guid subCategoryId)
        {
            using (var loc = new OperationContextScope((OperationContext)null))
            {
                Logger.Warning("Updating client items using {0} sub categories is no longer supported, will update all items from category {1}", subCategoryId, categoryId);
                
                return RefreshClientItems(categoryId);
            }
        }

        /// <summary>
        /// Reads local item ids and hashes, sends the server a category plus an optional
        /// last-modified time, stores the hashes that differ, then fetches whatever the database
        /// flags as needing update. The returned items come from that global flag list, so they are
        /// not limited to categoryId.
        /// </summary>
        public ICollection<ClientItem> RefreshClientItems(Guid categoryId)
        {
            using (var loc = new OperationContextScope((OperationContext) null))
            {
                var updateAll = false;
                if (Guid.Empty.Equals(categoryId))
                {
                    updateAll = true;
                    Logger.Info("Initiating RefreshClientItem for all client items");
                }
                else
                {
                    Logger.Info("Initiating RefreshClientItem: {0}, specific categories are not required.", categoryId);
                }

                try
                {
                    var clientItemHashes = new Dictionary<Guid, ClientItemDigest>();
                    DateTimeOffset? dtLastModified;

                    // Reader and connection are disposed before the digest request, so no
                    // connection stays open during the network call.
                    using (var conn = ClientDb.GetConnection(true))
                    using (var reader = updateAll ? ClientDb.GetClientItems(conn) : ClientDb.GetClientItems(categoryId, conn))
                    {
                        while (reader.Read())
                        {
                            var itemId = reader.GetGuid(0);
                            var hash = reader.GetString(4);
                            // Column 0 holds the item id and column 4 the hash. The indexer
                            // assignment means a repeated id keeps the hash of its last row.
                            clientItemHashes[itemId] = new ClientItemDigest() { Hash = hash, ItemId = itemId };
                        }

                        // Only a full refresh sends the newest stored modification time; a
                        // category refresh sends null.
                        dtLastModified = updateAll ? ClientDb.GetMostRecentLastModified(conn) : null;
                    }

                    var tsStart = DateTimeOffset.Now;
                    var digests = Services.ClientItems.ClientItemsProxy.GetClientItemDigestsByCategory(categoryId, dtLastModified);
                    var tsEnd = DateTimeOffset.Now;
                    Logger.Info("Received {0} digests in {1} ms", digests.Length, (tsEnd - tsStart).TotalMilliseconds);

                    // Failures in reading, the digest call or the hash update are logged and
                    // rethrown wrapped. UpdateNeededClientItems runs only when this block
                    // succeeded.
                    UpdateClientItemDigestHashes(clientItemHashes, digests, categoryId);
                }
                
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed to RefreshClientItemType: {0} (GetDigests)", categoryId);
                    throw new Exception(String.Format("Failed to RefreshClientItemType: {0} (GetDigests)", categoryId), ex);
                }

                return UpdateNeededClientItems();
            }
        }

        /// <summary>
        /// The valid cached items of a type, by item id; read from the cache only.
        /// </summary>
        public IDictionary<Guid, ClientItem> GetItemsByType(Guid typeId)
        {
            // Ids are collected and the reader closed before each id is looked up again, with hash
            // and signature checks. Ids failing those checks are left out of the result.
            var itemIds = new List<Guid>();
            using (var conn = ClientDb.GetConnection())
            using (var reader = ClientDb.GetClientItems(typeId, conn))
            {
                while (reader.Read())
                {
                    itemIds.Add(reader.GetGuid(0));
                }
            }

            return itemIds.Select(itemId => LookupClientItem(itemId, out _)).Where(ci => ci != null).ToDictionary(ci => ci.ItemId);
        }

        /// <summary>
        /// The same before/after comparison as UpdateClientItems(typeId), applied to the agent
        /// policy type.
        /// </summary>
        public IDictionary<Guid, ClientItemUpdateResult> UpdateApplicablePolicies()
        {
            return UpdateClientItems(Data.Contracts.Agent.Constants.ClientItemTypes.AgentPolicyId);
        }

        /// <summary>
        /// Fetches the items the cache lacks or holds out of date (their server hash differs); each
        /// one fetched is reported as Added.
        /// </summary>
        public IDictionary<Guid, ClientItemUpdateResult> UpdateUnknownClientItems()
        {
            // An empty result means the database flagged nothing to fetch.
            return UpdateNeededClientItems().ToDictionary(ci => ci.ItemId, ci => new ClientItemUpdateResult(ci, ClientItemUpdateResultType.Added));
        }

        /// <summary>
        /// Refreshes the items of a type from the server and tells, for each item of the type
        /// before or after, whether it was added, updated, removed or left as it was.
        /// </summary>
        public IDictionary<Guid, ClientItemUpdateResult> UpdateClientItems(Guid typeId)
        {
            // Example: before {A,B}, refresh returns {B,C}, after {B,C} gives B Updated, C Added
            // and A Removed. An id present after but not refreshed is None. Refreshed ids of other
            // types are ignored because only ids in after are looked up. An item that now fails
            // validation drops out of after and is reported Removed.
            var before = GetItemsByType(typeId);
            var changed = new HashSet<Guid>(RefreshClientItems(typeId).Select(ci => ci.ItemId));
            var after = GetItemsByType(typeId);

            var results = after.Values.ToDictionary(ci => ci.ItemId, ci => new ClientItemUpdateResult(ci,
                !changed.Contains(ci.ItemId) ? ClientItemUpdateResultType.None
                : before.ContainsKey(ci.ItemId) ? ClientItemUpdateResultType.Updated : ClientItemUpdateResultType.Added));
            foreach (var removed in before.Values.Where(ci => !after.ContainsKey(ci.ItemId)))
            {
                results[removed.ItemId] = new ClientItemUpdateResult(removed, ClientItemUpdateResultType.Removed);
            }
            return results;
        }

        /// <summary>
        /// A null or empty flag list returns an empty list with no server call and no event.
        /// Otherwise the items are fetched and stored, each is notified through NotifyUpdate, and
        /// then ClientItemsChanged is raised once with all of them.
        /// </summary>
        public ICollection<ClientItem> UpdateNeededClientItems()
        {
            try
            {
                var tsStart = DateTimeOffset.Now;
                var ciNeededList = ClientDb.GetClientItemsUpdateRequiredList();

                if (ciNeededList == null || ciNeededList.Count == 0)
                {
                    return new List<ClientItem>();
                }

                Logger.Trace("Requesting {0} client items", ciNeededList.Count);

                var updatedClientItems = UpdateClientItems(ciNeededList);

                Logger.Trace("Received {0} client items", updatedClientItems.Count);

                var tsEnd = DateTimeOffset.Now;

                Logger.Info("Updated {0} client items in {1} ms", updatedClientItems.Count, (tsEnd - tsStart).TotalMilliseconds);
                NotifyClientItemsUpdated(updatedClientItems);

                return updatedClientItems;
            }
            
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to UpdateNeededClientItems");
                // Any failure, including the wrapped one from UpdateClientItems, is logged and
                // wrapped again.
                throw new Exception("Failed to UpdateNeededClientItems", ex);
            }
        }

        /// <summary>
        /// Keeps only digests that are new or whose hash differs. Local {A:"h1",B:"h2"} against
        /// digests {A:"h1",B:"h3",C:"h4"} passes B and C. Local items absent from the digests are
        /// not passed.
        /// </summary>
        private void UpdateClientItemDigestHashes(Dictionary<Guid, ClientItemDigest> existingHashes, ClientItemDigest[] digests, Guid categoryId)
        {
            var updateItems = digests
                .Where(newDigest =>
                {
                    var digest = existingHashes.ContainsKey(newDigest.ItemId) ? existingHashes[newDigest.ItemId] : null;
                    return digest == null || digest.Hash != newDigest.Hash;             
                });

            // updateItems is a lazy query, so it is enumerated here and again by Count() in the
            // log line.
            var anyUpdated = ClientDb.SetClientItemHashes(updateItems, categoryId, true);
            if (anyUpdated)
            {
                Logger.Info("Updated {0} digest hashes", updateItems.Count());
            }
        }


        /// <summary>
        /// Each handler is invoked separately, so one that throws is logged and the rest still run.
        /// Nothing is raised for an empty collection.
        /// </summary>
        private void NotifyClientItemsUpdated(ICollection<ClientItem> updates)
        {
            if (ClientItemsChanged != null && updates.Count > 0)
            {
                var args = new ClientItemsChangedEventArgs(updates);

                var handlers = ClientItemsChanged.GetInvocationList();
                var numHandlers = handlers.Length;

                for (var i = 0; i < numHandlers; i++)
                {
                    try
                    {
                        ((ClientItemsChangedEventHandler)handlers[i])(args);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, TraceEventType.Warning, "Failed to notify ClientItemsChanged change to {0}", handlers[i].Target.GetType());
                    }
                }
            }
        }

        /// <summary>
        /// The database records the interest and reports success and whether a change is needed. On
        /// both, the item is loaded, fetching it from the server if missing, and a COM item gets
        /// OnRegisterInterest. A failed registration is logged and returns false.
        /// </summary>
        public bool RegisterInterest(Guid itemId)
        {
            Logger.Trace("Registering interest in {0}", itemId);

            var success = false;
            var requiresChange = false;

            ClientDb.RegisterInterest(itemId, out success, out requiresChange);
            if (success)
            {
                if (requiresChange)
                {
                    // allowUpdate is true here, so GetRawClientItem will not call RegisterInterest
                    // again.
                    var item = GetRawClientItem(itemId);
                    
                    //Element is in Cache (or perhaps a TransientCache)...if it can expose a COM interface...notify it that it was just touched
                    if (item?.InnerContract is IComClientItemContract)
                    {
                        if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
                        {
                            //We are currently in an MTA Thread...Create the Client Item directly.
                            var notify = GetComClientItem(item, true) as IClientItemNotifyEx;
                            if (notify != null)
                            {
                                try
                                {
                                    notify.OnRegisterInterest(this);
                                }
                                catch (NotImplementedException)
                                {
                                }
                            }
                        }
                        else
                        {
                            //We are on an STA Thread...tunnel the call into an MTA Thread
                            var task = Task.Factory.StartNew(CreateAndNotifyRegisterInterest, item);
                            task.Wait();

                            if (task.Exception != null)
                            {
                                throw task.Exception;        
                            }

                            // success is already true on this path, so this early return matches
                            // the final return.
                            return true;
                        }
                    }
                }
            }
            else
            {
                Logger.Info("RegisterInterest Client Item {0} requires update", itemId);
            }

            return success;
        }

        /// <summary>
        /// Same flow as RegisterInterest(itemId), but the type and server hash reach the database
        /// with the registration.
        /// </summary>
        public bool RegisterInterest(Guid itemId, Guid typeId, string serverHash)
        {
            Logger.Trace("Registering interest in {0} with hash {1}", itemId, serverHash);

            var success = false;
            var requiresChange = false;

            ClientDb.RegisterInterest(itemId, typeId, serverHash, out success, out requiresChange);
            if (success)
            {
                if (requiresChange)
                {
                    var item = GetRawClientItem(itemId);

                    //Element is in Cache (or perhaps a TransientCache)...if it can expose a COM interface...notify it that it was just touched
                    if (item?.InnerContract is IComClientItemContract)
                    {
                        if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
                        {
                            //We are currently in an MTA Thread...Create the Client Item directly.
                            var notify = GetComClientItem(item, true) as IClientItemNotifyEx;
                            if (notify != null)
                            {
                                try
                                {
                                    notify.OnRegisterInterest(this);
                                }
                                catch (NotImplementedException)
                                {
                                }
                            }
                        }
                        else
                        {
                            //We are on an STA Thread...tunnel the call into an MTA Thread
                            var task = Task.Factory.StartNew(CreateAndNotifyRegisterInterest, item);
                            task.Wait();

                            if (task.Exception != null)
                            {
                                throw task.Exception;
                            }
                        }
                    }
                }
            }
            else
            {
                Logger.Info("RegisterInterest Client Item {0} requires update", itemId);
            }

            return success;
        }

        /// <summary>
        /// The three password helpers log any database exception and return false or null. Callers
        /// therefore cannot tell a failure from a missing value.
        /// </summary>
        public bool SetEncryptedClientPassword(Guid userId, string passwordHash, string encryptedPassword)
        {
            try
            {
                return ClientDb.SetEncryptedClientPassword(userId, passwordHash, encryptedPassword);
            }
            catch(Exception ex)
            {
                Logger.Exception(ex, "Failed to set password");
                return false;
            }
        }

        public string GetClientPasswordHash(Guid userId)
        {
            try
            {
                return ClientDb.GetClientPasswordHash(userId);
            }
            catch(Exception ex)
            {
                Logger.Exception(ex, "Failed to get password hash");
                return null;
            }
        }

        public string GetEncryptedClientPassword(Guid userId)
        {
            try
            {
                return ClientDb.GetEncryptedClientPassword(userId);
            }
            catch(Exception ex)
            {
                Logger.Exception(ex, "Failed to get password");
                return null;
            }
        }

        /// <summary>
        /// With Server set, the file is named after it. Otherwise the attached platform id names
        /// the file, migration is tried, and the id is stored as Server, so later calls skip the
        /// platform lookup.
        /// </summary>
        internal string GetDatabaseLocation()
        {
            string databaseLocation;
            var useServer = Server;
            if (string.IsNullOrEmpty(useServer))
            {
                var platformId = Management.CoreManagementAgent.AttachedPlatformId;
                if (!platformId.HasValue)
                {
                    throw new Exception("Agent is currently not attached to a platform");
                }

                useServer = platformId.Value.ToString();
                databaseLocation = GetDatabasePath(useServer);

                if (TryMigrateOldDatabaseFileNameToTheNewFileFormat(databaseLocation, platformId))
                {
                    Logger.Verbose("Database Filename Migration to a new file format was completed succeeded.");
                }
                
                // The setter nulls _clientDb; when called from the ClientDb getter, the new
                // database is assigned afterwards.
                Server = useServer;
            }
            else
            {
                databaseLocation = GetDatabasePath(useServer);
            }

            return databaseLocation;
        }

        #region Datbase format migration
        /// <summary>
        /// Does nothing if the new file exists. Otherwise it tries the old name built from the
        /// current base URL, then the one built from the original base URL, and copies the first
        /// that exists, leaving the old file in place. Returns false when neither exists or the
        /// copy fails. The caller has already checked that platformId has a value.
        /// </summary>
        private static bool TryMigrateOldDatabaseFileNameToTheNewFileFormat(string newFileName, Guid? platformId)
        {
            if (File.Exists(newFileName))
            {
                //if the new named database file exists, nothing to do here...
                return false;
            }

            if (TryCopyTheOldFileForThisBaseUrl(CoreManagementAgent.GetAmsBaseUrl()))
            {
                return true;
            }

            return TryCopyTheOldFileForThisBaseUrl(CoreManagementAgent.GetAmsBaseUrlOriginal());



            bool TryCopyTheOldFileForThisBaseUrl(string serverBaseUrl)
            {
                Logger.Verbose("Migrating the client items database to new filename format. Using Server ServerUrl:" + serverBaseUrl);
                // An unparsable URL throws UriFormatException here, outside the try, so it
                // propagates to GetDatabaseLocation.
                var uri = new Uri(serverBaseUrl);
                var pathAndQuerySanitized = SanitizeUriPathToUseInFileName(uri);

                //Generate old filename to load it from
                var databasePath = GetDatabasePath($"{platformId.Value}.{uri.DnsSafeHost}{pathAndQuerySanitized}");
                if (!File.Exists(databasePath))
                {
                    return false;//Old file doesn't exist.
                }

                try
                {
                    //old file exists....try to copy it to the new location.
                    Logger.Info("Copying client items database to new filename. Old Filename:" + databasePath + " , New Filename:" + newFileName);
                    File.Copy(databasePath, newFileName);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed copying client items database to new filename. Old Filename:" + databasePath + " , New Filename:" + newFileName);
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Replaces both slash kinds with periods and drops one trailing period. A root path "/"
        /// becomes "", and "/a//" becomes ".a.", since only one trailing period goes.
        /// </summary>
        private static string SanitizeUriPathToUseInFileName(Uri uri)
        {
            var pathAndQuerySanitized = uri.PathAndQuery.Replace('/', '.');
            pathAndQuerySanitized = pathAndQuerySanitized.Replace('\\', '.');

            //Trim trailing period
            if (pathAndQuerySanitized.EndsWith("."))
            {
                pathAndQuerySanitized = pathAndQuerySanitized.Substring(0, pathAndQuerySanitized.Length - 1);
            }

            return pathAndQuerySanitized;
        }

        /// <summary>
        /// Callers pass either a GUID string or the migration name, which is already sanitized.
        /// </summary>
        private static string GetDatabasePath(string dbName)
        {
            // All cache files live under the machine-wide common application data folder, as
            // <name>_CIC.db in Elderen\ClientItems, so every user of the machine shares the same
            // files.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Elderen", "ClientItems", dbName + "_CIC.db");
        }
    }
}
