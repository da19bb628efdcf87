/*
 * Keeps a local SQLite cache of client items, their detached signatures, request timestamps, ids
 * the server mentioned that have no stored content yet, and per-user password records. Entry
 * points either take a ClientItemDatabaseConnection from GetConnection or open one themselves;
 * GetConnection creates the file and schema when the file is missing, and moves a corrupt file
 * aside and rebuilds it. An item counts as current when its ClientHash equals its ServerHash and
 * its Xml is present. SetClientItemHash(es) and RegisterInterest move ServerHash ahead,
 * SetClientItem(s) writes full content with both hashes equal, and GetClientItemsUpdateRequired
 * lists what still needs fetching. Batch writes, RegisterInterest and password writes serialize on
 * one semaphore shared by every instance opened on the same file path.
 */
using Elderen.Agent.Management;
using Elderen.Agent.SQLite;
using Elderen.Data.Contracts.Agent.ClientItems;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Elderen.Extensions;
using Elderen.Diagnostics;

namespace Elderen.Agent.ClientItems
{
    /// <summary>
    /// Instances are cheap to create, since each holds only the connection string, the path and the
    /// shared semaphore. Every method that isn't handed a connection opens and disposes its own.
    /// </summary>
    class ClientItemDatabase
    {
        /// <summary>
        /// Base connection string. GetConnection appends FailIfMissing=True, so a missing file
        /// surfaces there as a CantOpen error. CheckSchema opens without it, which lets SQLite
        /// create the file.
        /// </summary>
        private readonly string _connection;
        /// <summary>
        /// Database file path, used to create its directory and to rename the file aside when it is
        /// found corrupt.
        /// </summary>
        private readonly string _fileLocation;
        /// <summary>
        /// Semaphore shared by all instances on this path. The write entry points take it so their
        /// transactions don't overlap within this process.
        /// </summary>
        private readonly SemaphoreSlim _writeLock;

        /// <summary>
        /// Keys compare case-insensitively, so the same path given in different letter case shares
        /// one semaphore. Paths spelled differently, such as relative versus absolute, get separate
        /// ones.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> _writeLocksByFile
            = new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Counts request writes dropped because SQLite stayed busy or locked past busy_timeout.
        /// The field is static, so it totals across every instance and file.
        /// </summary>
        private static long _busyErrorCount;
        /// <summary>
        /// Interlocked.Read gives an atomic 64-bit read, even in a 32-bit process.
        /// </summary>
        public static long BusyErrorCount => Interlocked.Read(ref _busyErrorCount);


        public ClientItemDatabase(string fileLocation)
        {
            _fileLocation = fileLocation;
            // BinaryGUID=False makes System.Data.SQLite store and read Guid values as text,
            // matching the braced upper-case text bound for ids in every query here.
            _connection = $"Data Source={fileLocation};BinaryGUID=False;";
            // GetOrAdd may run the factory more than once under a race, but only one semaphore is
            // stored and returned to all callers.
            _writeLock = _writeLocksByFile.GetOrAdd(fileLocation, _ => new SemaphoreSlim(1, 1));
        }


        /// <summary>
        /// Overload for callers with no server hash. A null hash means the ServerHash column is
        /// never changed, only the request and unknown bookkeeping.
        /// </summary>
        public void RegisterInterest(Guid itemId, out bool noUpdateReqd, out bool updatedRequest)
        {
            RegisterInterest(itemId, Guid.Empty, null, out noUpdateReqd, out updatedRequest);
        }

        /// <summary>
        /// Records interest in itemId. Through noUpdateReqd it reports whether the stored copy can
        /// be used as is (true); through updatedRequest, whether a ClientItemRequest timestamp was
        /// written. It runs under the write lock because it may update ServerHash, the request
        /// table or the unknown table.
        /// </summary>
        public void RegisterInterest(Guid itemId, Guid typeId, string serverHash, out bool noUpdateReqd, out bool updatedRequest)
        {
            // These defaults describe a current copy with no new request. Each branch below only
            // lowers noUpdateReqd or raises updatedRequest.
            noUpdateReqd = true;
            updatedRequest = false;

            // Taken before the connection opens and released in finally, so an exception from any
            // step still frees the semaphore for other writers.
            _writeLock.Wait();
            try
            {
                using (var connection = GetConnection())
                {
                    using (var cmd = connection.CreateCommand())
                    {
                        // The LEFT OUTER JOIN keeps the item row when it has never been requested;
                        // LastRequested then reads as NULL.
                        cmd.CommandText = $@"SELECT CI.ClientHash, CI.ServerHash, CIR.LastRequested from ClientItem CI LEFT OUTER JOIN ClientItemRequest CIR ON CIR.Guid = CI.Guid WHERE CI.Guid = @itemId";
                        // Ids are bound as braced upper-case text, the same form every method here
                        // writes. The char(38) key columns compare as text, so any other format
                        // would not match.
                        cmd.Parameters.AddWithValue("itemId", itemId.ToString("B").ToUpper());

                        using (var dr = cmd.ExecuteReader())
                        {
                            // Lookup existing client item
                            if (!dr.Read())
                            {
                                // Item was never registered, add it as `unknown`!  This also allows us to track when the server checked in (on subsequent appearances of this function).
                                if (InsertClientItemUnknown(itemId, connection) == 0)
                                {
                                    Logger.Warning($"RegisterInterest: Unable to register unknown item (no rows effected): {itemId}");
                                }
                                else
                                {
                                    Logger.Info($"RegisterInterest: Registering an unknown ClientItem: {itemId}");
                                }
                                // An unknown id gets a ClientItemUnknown row, so
                                // GetClientItemsUpdateRequired lists it. updatedRequest stays
                                // false because no ClientItemRequest row was written.
                                noUpdateReqd = false; // We do not have this item
                                return;
                            }

                            // updateRequired stays true only when both stored hashes are present
                            // and equal and any supplied serverHash equals the client hash. True
                            // here means the stored copy matches the server.
                            var updateRequired = true;

                            string clientHash = null;
                            DateTime? lastRequested = null;
                            string priorServerHash = null;

                            // A NULL in either hash column already clears the flag. The string
                            // check further down repeats this and also catches empty or unequal
                            // values.
                            if (dr.IsDBNull(0) || dr.IsDBNull(1))
                            {
                                updateRequired = false; // if our client cached copy is null or we're mismatched, still update when asked
                            }

                            if (!dr.IsDBNull(0))
                            {
                                clientHash = dr.GetString(0);
                            }
                            if (!dr.IsDBNull(1))
                            {
                                priorServerHash = dr.GetString(1);
                            }
                            if (!dr.IsDBNull(2))
                            {
                                lastRequested = dr.GetDateTime(2);
                            }
                            // The reader is closed only after all three columns are copied out,
                            // and before the writes below run on the same connection.
                            dr.Close();

                            // Example: ClientHash 'X' with ServerHash 'Y' clears updateRequired
                            // here even when the caller passed no serverHash.
                            if (string.IsNullOrEmpty(clientHash) || string.IsNullOrEmpty(priorServerHash) || !clientHash.Equals(priorServerHash))
                            {
                                updateRequired = false;  // if we have an outdated copy update when asked
                            }

                            // A new serverHash that differs from the client hash is written at
                            // once, outside any transaction. Example: stored X/X with serverHash Y
                            // gives ServerHash Y, a fresh request timestamp, updatedRequest true
                            // and noUpdateReqd false.
                            if (!string.IsNullOrEmpty(serverHash) && !serverHash.Equals(clientHash))
                            {
                                SetClientItemHash(itemId, typeId, serverHash, connection, null);

                                updateRequired = false;  // if we have an outdated copy update when asked
                                // Updated only so the trace message below shows the hash now
                                // stored.
                                priorServerHash = serverHash;
                            }

                            // A current copy that was already requested once is left alone; every
                            // other case refreshes the request time. Example: hashes X/X with no
                            // prior request still write a timestamp and set updatedRequest, while
                            // noUpdateReqd stays true.
                            if (updateRequired && lastRequested.HasValue)
                            {
                                Logger.Trace($"RegisterInterest: Skipping updating for: {itemId} -- LastUpdate='{lastRequested}'");
                                // We already asked for an update
                            }
                            else
                            {
                                // No update has been registered or wasn't in the db, go ahead and register now
                                UpdateClientItemLastRequested(itemId, connection);
                                // Set whether or not UpdateClientItemLastRequested succeeded,
                                // since its return value is not checked.
                                updatedRequest = true;
                            }

                            // Any cleared updateRequired tells the caller the stored copy can't be
                            // used yet.
                            if (!updateRequired)
                            {
                                Logger.Trace($"RegisterInterest: Registering a unreplicated ClientItem: {itemId}. ServerHash='{serverHash}'. PriorServerHash={priorServerHash}, ClientHash='{clientHash}'");
                                noUpdateReqd = false; // We do not already have this item
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _writeLock.Release();
            }
        }

        /// <summary>
        /// Upserts the item's ClientItemRequest row with the current local time, so repeated calls
        /// just move the timestamp. It takes no lock itself and uses the caller's connection.
        /// Returns true once the statement runs, even if it touched no rows. Busy, locked and other
        /// errors are logged and return false instead of throwing, so a caller in the middle of a
        /// lookup keeps going.
        /// </summary>
        public bool UpdateClientItemLastRequested(Guid itemId, ClientItemDatabaseConnection connection)
        {
            try
            {
                Logger.Trace($"UpdateClientItemLastRequested: Updating interest in Client Item: {itemId}");

                using (var cmd = connection.CreateCommand())
                {
                    // datetime('now','localtime') stores local wall-clock text, matching the other
                    // timestamp columns written in this class.
                    cmd.CommandText = string.Format($@"INSERT OR REPLACE INTO ClientItemRequest(Guid, LastRequested) VALUES (@itemId, datetime('now','localtime'))");
                    cmd.Parameters.AddWithValue("itemId", itemId.ToString("B").ToUpper());

                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        Logger.Warning($"UpdateClientItemLastRequested: Unable to ClientItemRequest (No Rows): {itemId}");
                    }
                    return true;
                }
            }
            catch (SQLiteException sqle)
            {
                // Busy and Locked mean the 5000 ms busy_timeout set in ConfigureConnection ran
                // out. These are counted in BusyErrorCount and logged as warnings rather than as
                // exceptions.
                if (sqle.ErrorCode == (int)SQLiteErrorCode.Busy || sqle.ErrorCode == (int)SQLiteErrorCode.Locked)
                {
                    // Database is lagging and we didn't handle lagging db. Just warn.
                    // For contention, we'll just miss this request and if it hasn't been requested recently it will be requested on next agent check-in
                    Interlocked.Increment(ref _busyErrorCount);
                    Logger.Warning($"UpdateClientItemLastRequested: Database busy after busy_timeout expired. Write was dropped. Error = {sqle.ErrorCode} ({sqle.Message}) for {itemId}. BusyErrorCount={BusyErrorCount}");
                }
                else
                {
                    Logger.Exception(sqle, $"UpdateClientItemLastRequested failed. SQLite Error {sqle.ErrorCode} for {itemId}");
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"UpdateClientItemLastRequested failed for {itemId}");
            }
            return false;
        }

        /// <summary>
        /// Reads a stored item and returns true only when it is fully replicated: a row exists with
        /// Xml, ServerHash, ClientHash and ClientGuid all non-null. A missing row is recorded as
        /// unknown and a partial row gets a request timestamp; both return false. A row with
        /// unequal hashes also gets a request but still returns true with the older Xml. Out values
        /// read before a false return stay set.
        /// </summary>
        public bool TryLookupClientItem(Guid itemId, out Guid? typeId, out Guid? subTypeId, out Guid? clientId, out string serverHash, out string clientHash, out string xml, out string detachedSignatures)
        {
            var success = true;

            // All outputs start null, so every early return leaves a defined value.
            typeId = clientId = subTypeId = null;
            xml = serverHash = clientHash = null;
            detachedSignatures = null;

            try
            {
                // The stacked using order disposes the reader before the connection.
                using (var connection = GetConnection())
                using (var dr = GetClientItem(itemId, connection))
                {
                    // Lookup existing client item
                    if (!dr.Read())
                    {
                        // Check to see if we know about this item.
                        // If not, add to the unknown, which also allows us to track when the server checked in (on subsequent appearances of this function).
                        if (InsertClientItemUnknown(itemId, connection) == 0)
                        {
                            Logger.Warning($"TryLookupClientItem: Unable to register unknown item (no rows effected): {itemId}");
                        }
                        return false;
                    }

                    // Column indexes follow the ClientItem column order CheckSchema creates: 0
                    // Guid, 1 TypeGuid, 2 SubTypeGuid, 3 ClientGuid, 4 ServerHash, 5 ClientHash, 6
                    // Xml. Type and subtype are returned only as a pair, so a row made by
                    // SetClientItemHash, which has TypeGuid but no SubTypeGuid, yields neither.
                    if (!dr.IsDBNull(1) && !dr.IsDBNull(2))
                    {
                        typeId = dr.GetGuid(1);
                        subTypeId = dr.GetGuid(2);
                    }
                    if (!dr.IsDBNull(4))
                    {
                        serverHash = dr.GetString(4);
                    }
                    if (!dr.IsDBNull(5))
                    {
                        clientHash = dr.GetString(5);
                    }
                    if (!dr.IsDBNull(6))
                    {
                        xml = dr.GetString(6);
                    }
                    if (!dr.IsDBNull(3))
                    {
                        clientId = dr.GetGuid(3);
                    }

                    // This tests the raw columns for NULL, so an empty string passes the check
                    // while a NULL fails it.
                    if (dr.IsDBNull(6) || dr.IsDBNull(4) || dr.IsDBNull(5) || dr.IsDBNull(3))
                    {
                        Logger.Warning($"TryLookupClientItem: Client Item is not yet replicated ({itemId})");

                        // No update has been registered, go ahead and register now
                        UpdateClientItemLastRequested(itemId, connection);
                        return false;
                    }

                    // Plain string comparison. Both values are non-null here after the
                    // completeness check above.
                    if (clientHash != serverHash)
                    {
                        Logger.Warning($"TryLookupClientItem: Client Item is out of date and not yet replicated ({itemId})");
                        UpdateClientItemLastRequested(itemId, connection);
                    }

                    // Signatures are read only for items that passed the completeness check. Null
                    // means no signatures row was stored.
                    detachedSignatures = GetDetachedSignatures(itemId, connection);
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Warning($"TryLookupClientItem: Unable to obtain ClientItem {itemId}. SQLite Error {ex.ErrorCode} ({ex.Message})");
                success = false;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"TryLookupClientItem: Unable to obtain ClientItem {itemId}");
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Returns an open reader over every ClientItem column for one id. The caller disposes it
        /// and keeps the connection open while reading.
        /// </summary>
        public SQLiteDataReader GetClientItem(Guid itemId, ClientItemDatabaseConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = $@"select CI.* from ClientItem CI WHERE CI.Guid=@itemId";
                cmd.Parameters.AddWithValue("itemId", itemId.ToString("B").ToUpper());

                return cmd.ExecuteReader();
            }
        }

        /// <summary>
        /// Returns the XML fragment written by StoreDetachedSignatures, or null when the item has
        /// no signatures row.
        /// </summary>
        public string GetDetachedSignatures(Guid itemId, ClientItemDatabaseConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = $@"select DetachedSignatures from ClientItemDetachedSignatures Where Guid=@itemId";
                cmd.Parameters.AddWithValue("itemId", itemId.ToString("B").ToUpper());

                using (var rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        return rdr.GetString(0);
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Returns all rows, including bare rows from SetClientItemHash with null Xml. The caller
        /// owns the returned reader.
        /// </summary>
        public SQLiteDataReader GetClientItems(ClientItemDatabaseConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = $@"SELECT * from ClientItem";

                return cmd.ExecuteReader();
            }
        }

        /// <summary>
        /// Filters on TypeGuid only, so items of every subtype come back.
        /// </summary>
        public SQLiteDataReader GetClientItems(Guid typeId, ClientItemDatabaseConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = $@"SELECT * from ClientItem WHERE TypeGuid=@typeId";
                cmd.Parameters.AddWithValue("typeId", typeId.ToString("B").ToUpper());

                return cmd.ExecuteReader();
            }
        }

        /// <summary>
        /// Both filters must match. Rows without a SubTypeGuid, such as those SetClientItemHash
        /// inserts, never appear here.
        /// </summary>
        public SQLiteDataReader GetClientItems(Guid typeId, Guid subTypeId, ClientItemDatabaseConnection connection)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = @"SELECT * from ClientItem WHERE TypeGuid=@typeId AND SubTypeGuid=@subTypeId";
            cmd.Parameters.AddWithValue("typeId", typeId.ToString("B").ToUpper());
            cmd.Parameters.AddWithValue("subTypeId", subTypeId.ToString("B").ToUpper());

            return cmd.ExecuteReader();
        }

        /// <summary>
        /// Lists ids that still need content. The first branch takes requested items whose
        /// ClientHash or Xml is null or whose hashes differ; because of the INNER JOIN, a
        /// ClientItem row with no ClientItemRequest row is left out. The second branch takes
        /// unknown ids with no ClientItem row carrying a ClientHash. UNION drops only identical
        /// (Guid, LastRequested) pairs, so an id in both tables with different times appears twice.
        /// </summary>
        public SQLiteDataReader GetClientItemsUpdateRequired(ClientItemDatabaseConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = $@"
SELECT CI.Guid, CIR.LastRequested from ClientItem CI INNER JOIN ClientItemRequest CIR ON CIR.Guid = CI.Guid
WHERE (ClientHash IS NULL Or Xml IS NULL OR ServerHash <> ClientHash)
UNION 
SELECT Guid, LastRequested From ClientItemUnknown CIU
WHERE NOT EXISTS (SELECT 1 FROM ClientItem WHERE ClientItem.Guid=CIU.Guid AND ClientHash IS NOT NULL)
";
                return cmd.ExecuteReader();
            }
        }

        /// <summary>
        /// Returns the newest LastModified among non-policy items as a DateTimeOffset, or null when
        /// no row qualifies or the query fails.
        /// </summary>
        public DateTimeOffset? GetMostRecentLastModified(ClientItemDatabaseConnection connection)
        {
            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    // Do not include this type in the search -- the code for retrieving policy is based on the last modified field, and the policy elements will always have a modified date that changes with each agent check-in.
                    cmd.CommandText = $@"
Select LastModified From ClientItem
Where LastModified IS NOT null
AND TypeGuid != @policyTypeId
Order By LastModified desc
Limit 1
";
                    // The policy type id is bound in the same braced upper-case form as stored
                    // TypeGuid values. Rows with a NULL TypeGuid also drop out, because != against
                    // NULL is never true in SQL.
                    cmd.Parameters.AddWithValue("policyTypeId", Elderen.Data.Contracts.Agent.Constants.ClientItemTypes.AgentPolicyId.ToString("B").ToUpper());
                    using (var dr = cmd.ExecuteReader())
                    {
                        if (!dr.Read())
                        {
                            Logger.Info($"Failed to get last modified from database, no rows. Expected for new installs.");
                            return null;
                        }

                        var dateTime = dr.GetDateTime(0);
                        // LastModified is stored as local-time text, so an offset is looked up for
                        // that local moment rather than read from the database.
                        return new DateTimeOffset(dateTime, TimeZoneInfo.Local.GetUtcOffset(dateTime));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"Failed to get last modified from database");
            }
            return null;
        }

        /// <summary>
        /// Writes a batch in one transaction under the write lock. Each SetClientItem catches its
        /// own errors, so a failing item is logged, leaves success false and doesn't stop the
        /// others, and the transaction still commits. An empty array commits nothing and returns
        /// true. Errors outside the per-item calls, such as opening or committing, return false.
        /// </summary>
        public bool SetClientItems(ClientItem[] updates, bool checkpoint)
        {
            var success = true;

            _writeLock.Wait();
            try
            {
                using (var connection = GetConnection())
                {
                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var clientItem in updates)
                        {
                            // &= on bools evaluates SetClientItem every time, unlike &&, so later
                            // items are still written after a failure.
                            success &= SetClientItem(clientItem, connection, transaction);
                        }
                        if (!success)
                        {
                            Logger.Error($"SetClientItems: Not all client items were set successfully, will continue committing the transaction.");
                        }
                        transaction.Commit();
                    }

                    // The checkpoint runs after the commit and outside the transaction, only when
                    // the caller asks for it.
                    if (checkpoint)
                    {
                        connection.Checkpoint();
                    }
                }
                return success;
            }
            catch (SQLiteException ex)
            {
                Logger.Error($"SetClientItems: SQLITE Error {ex.ErrorCode} ({ex.Message})");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"SetClientItems: Caught unexpected exception");
            }
            finally
            {
                _writeLock.Release();
            }
            return false;
        }

        /// <summary>
        /// Replaces the whole ClientItem row and writes the same Hash into both ServerHash and
        /// ClientHash. With non-null Xml, this makes the item current for TryLookupClientItem and
        /// drops it from GetClientItemsUpdateRequired. Returns true only when the row was written;
        /// the signature and unknown-table steps run only in that case.
        /// </summary>
        public bool SetClientItem(ClientItem clientItem, ClientItemDatabaseConnection connection, SQLiteTransaction transaction)
        {
            var id = clientItem.ItemId;

            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    // INSERT OR REPLACE removes any existing row with this Guid before inserting,
                    // so every column is supplied here, with LastModified set to the current local
                    // time.
                    cmd.CommandText = $@"
INSERT OR REPLACE INTO ClientItem(Guid, TypeGuid, SubTypeGuid, ClientGuid, Xml, ServerHash, ClientHash, LastModified)
VALUES (@itemId, @typeId, @subTypeId, @clientId, @xml, @serverHash, @clientHash, datetime('now','localtime') )
";
                    cmd.Parameters.AddWithValue("itemId", id.ToString("B").ToUpper());
                    cmd.Parameters.AddWithValue("typeId", clientItem.TypeId.ToString("B").ToUpper());
                    cmd.Parameters.AddWithValue("subTypeId", clientItem.SubTypeId.ToString("B").ToUpper());
                    cmd.Parameters.AddWithValue("clientId", clientItem.ClientClassId.ToString("B").ToUpper());
                    cmd.Parameters.AddWithValue("xml", clientItem.Xml);
                    cmd.Parameters.AddWithValue("serverHash", clientItem.Hash);
                    cmd.Parameters.AddWithValue("clientHash", clientItem.Hash);

                    if (transaction != null)
                    {
                        // The batch path passes its transaction so this row commits or rolls back
                        // with the rest of the batch.
                        cmd.Transaction = transaction;
                    }

                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        Logger.Warning($"SetClientItem: Unable to SetClientItem (No Rows) for item {id}");
                    }
                    else
                    {
                        // StoreDetachedSignatures has no try of its own. If it throws, the catch
                        // below logs the error and the method returns false, although the item row
                        // was already written.
                        StoreDetachedSignatures(clientItem, connection, transaction);

                        // Once content exists, the id is removed from the unknown table; the
                        // result of the delete is not checked.
                        DeleteClientItemUnknown(id, connection);

                        return true;
                    }
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Warning($"SetClientItem: Unable to SetClientItem for item {id}. SQLite Error {ex.ErrorCode} ({ex.Message})");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"SetClientItem: Caught unexpected exception for item {id}");
            }
            return false;
        }

        /// <summary>
        /// Keeps ClientItemDetachedSignatures in step with the item. A non-empty signature array is
        /// stored as the outer XML of the serialized DetachedSignatures element. A null or empty
        /// array deletes any stored row, so GetDetachedSignatures stops returning older signatures.
        /// </summary>
        public void StoreDetachedSignatures(ClientItem clientItem, ClientItemDatabaseConnection connection, SQLiteTransaction transaction)
        {
            var hasDs = clientItem.DetachedSignatures != null && clientItem.DetachedSignatures.Length > 0;

            if (hasDs)
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = $@"
INSERT OR REPLACE INTO ClientItemDetachedSignatures(Guid, DetachedSignatures)
Values(@itemId, @ds)
";
                    var el = clientItem.DataContractSerializeObjectValue();
                    // The XPath prefix must be registered on the element's own NameTable. The
                    // prefix ns is local to this query and need not match the prefix in the
                    // serialized document.
                    var nsMgr = new XmlNamespaceManager(el.OwnerDocument.NameTable);

                    nsMgr.AddNamespace("ns", "http://schemas.elderen.com/dc/Agent/ClientItems/");

                    // The // query searches the whole serialized item, and the first matching
                    // element is taken.
                    var ds = el.SelectSingleNode("//ns:DetachedSignatures", nsMgr);

                    cmd.Parameters.AddWithValue("itemId", clientItem.ItemId.ToString("B").ToUpper());
                    cmd.Parameters.AddWithValue("ds", ds.OuterXml);

                    if (transaction != null)
                    {
                        cmd.Transaction = transaction;
                    }

                    cmd.ExecuteNonQuery();
                }
            }
            else
            {
                // Delete ClientItemDetachedSignatures
                using (var cmd = connection.CreateCommand())
                {
                    // Deletes inside the caller's transaction when one is given, so removing the
                    // signatures pairs with the item write.
                    cmd.CommandText = $@"Delete From ClientItemDetachedSignatures Where Guid = @itemId";
                    cmd.Parameters.AddWithValue("itemId", clientItem.ItemId.ToString("B").ToUpper());

                    if (transaction != null)
                    {
                        cmd.Transaction = transaction;
                    }

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Applies server hashes in one transaction under the write lock, using categoryId as
        /// TypeGuid for any id that has no row yet. As in SetClientItems, a failed digest is logged
        /// and the rest still commit. An empty sequence returns true.
        /// </summary>
        public bool SetClientItemHashes(IEnumerable<ClientItemDigest> digests, Guid categoryId, bool checkpoint)
        {
            var success = true;
            _writeLock.Wait();
            try
            {
                using (var connection = GetConnection())
                {
                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var digest in digests)
                        {
                            // &= keeps calling SetClientItemHash after a false result.
                            success &= SetClientItemHash(digest.ItemId, categoryId, digest.Hash, connection, transaction);
                        }
                        if (!success)
                        {
                            Logger.Error($"SetClientItemHashes: Not all client item hashes were set successfully, will continue committing the transaction.");
                        }
                        transaction.Commit();
                    }

                    // Regulate db maintenance
                    if (checkpoint)
                    {
                        // Checkpointing happens after the commit and only on request, like
                        // SetClientItems.
                        connection.Checkpoint();
                    }
                }
                return success;
            }
            catch (SQLiteException ex)
            {
                Logger.Error($"SetClientItemHashes: SQLITE Error {ex.ErrorCode} ({ex.Message})");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"SetClientItemHashes: Caught unexpected exception");
            }
            finally
            {
                _writeLock.Release();
            }
            return false;
        }

        /// <summary>
        /// Moves ServerHash ahead without touching ClientHash or Xml, so an existing item becomes
        /// out of date until SetClientItem writes matching content. Example: a row with ClientHash
        /// X gets ServerHash Y and, if it has a request row, is then listed by
        /// GetClientItemsUpdateRequired. For an id with no row, a bare row holding only Guid,
        /// TypeGuid and ServerHash is inserted. Returns true even when that insert affected no
        /// rows; only exceptions return false.
        /// </summary>
        public bool SetClientItemHash(Guid itemId, Guid typeId, string serverHash, ClientItemDatabaseConnection connection, SQLiteTransaction transaction)
        {
            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = $@"Update ClientItem Set ServerHash=@serverHash Where Guid=@itemId";
                    cmd.Parameters.AddWithValue("itemId", itemId.ToString("B").ToUpper());
                    cmd.Parameters.AddWithValue("serverHash", serverHash);
                    if (transaction != null)
                    {
                        cmd.Transaction = transaction;
                    }

                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        cmd.CommandText = $@"
INSERT INTO ClientItem (Guid,TypeGuid,ServerHash)
VALUES
(@itemId, @typeId, @serverHash)
";
                        // typeId is bound only here because the UPDATE does not use it. The
                        // command keeps its itemId and serverHash parameters and its transaction
                        // for the second statement.
                        cmd.Parameters.AddWithValue("typeId", typeId.ToString("B").ToUpper());
                        if (cmd.ExecuteNonQuery() == 0)
                        {
                            Logger.Error($"SetClientItemHash: Unable to set server hash for {itemId} (No Rows).");
                        }
                    }
                }
                return true;
            }
            catch (SQLiteException ex)
            {
                Logger.Error($"SetClientItemHash: SQLITE Error {ex.ErrorCode} ({ex.Message}) for item {itemId}, type {typeId}, hash {serverHash}");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"SetClientItemHash: Caught unexpected exception for item {itemId}, type {typeId}, hash {serverHash}");
            }
            return false;
        }

        /// <summary>
        /// Upserts the id into ClientItemUnknown with the current local time, so repeated sightings
        /// of one id just refresh LastRequested. Returns the number of rows affected, or 0 on any
        /// error; callers treat 0 as a failed insert.
        /// </summary>
        public int InsertClientItemUnknown(Guid itemId, ClientItemDatabaseConnection connection)
        {
            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = string.Format($@"INSERT OR REPLACE INTO ClientItemUnknown(Guid, LastRequested) VALUES (@itemId, datetime('now','localtime'))");
                    cmd.Parameters.AddWithValue("itemId", itemId.ToString("B").ToUpper());

                    return cmd.ExecuteNonQuery();
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Error($"InsertClientItemUnknown: SQLITE Error {ex.ErrorCode} ({ex.Message}) for {itemId}");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"InsertClientItemUnknown: Caught unexpected exception for {itemId}");
            }
            return 0;
        }

        /// <summary>
        /// Removes the id from ClientItemUnknown. Returns true even when no row existed, and false
        /// only on an error.
        /// </summary>
        public bool DeleteClientItemUnknown(Guid itemId, ClientItemDatabaseConnection connection)
        {
            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = string.Format($@"DELETE FROM ClientItemUnknown WHERE Guid=@itemId");
                    cmd.Parameters.AddWithValue("itemId", itemId.ToString("B").ToUpper());

                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (SQLiteException ex)
            {
                Logger.Error($"DeleteClientItemUnknown: SQLITE Error {ex.ErrorCode} ({ex.Message}) for {itemId}");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"DeleteClientItemUnknown: Caught unexpected exception for {itemId}");
            }
            return false;
        }


        /// <summary>
        /// The default path skips the integrity check, which runs only through GetConnection(true).
        /// </summary>
        internal ClientItemDatabaseConnection GetConnection() => GetConnection(false);

        /// <summary>
        /// Opens a configured connection and returns it wrapped; the caller owns and disposes the
        /// wrapper. A missing file (CantOpen) triggers schema creation and one reopen. A Corrupt or
        /// NotADb error moves the file aside, rebuilds and reopens once. Other SQLite errors, and
        /// any exception from a reopen, propagate to the caller.
        /// </summary>
        internal ClientItemDatabaseConnection GetConnection(bool checkForCorruption)
        {
            SQLiteConnection sqlCon = null;
            try
            {
                // FailIfMissing makes a missing file raise CantOpen instead of opening a new empty
                // database that has no tables.
                sqlCon = new SQLiteConnection(_connection + ";FailIfMissing=True;");
                sqlCon.OpenAndReturn();
                ConfigureConnection(sqlCon);
                if (checkForCorruption)
                {
                    // CheckCorruptionState closes sqlCon and moves the file aside before returning
                    // true, so the schema is rebuilt and the same connection object reopened on
                    // the new file. Otherwise CheckSchema still runs, adding any tables that do
                    // not exist yet.
                    if (CheckCorruptionState(sqlCon))
                    {
                        // there was some corruption, try to recreate the schema
                        CheckSchema();
                        sqlCon.OpenAndReturn();
                        ConfigureConnection(sqlCon);
                    }

                    else
                    {
                        CheckSchema();
                    }
                }

                // sqlCon is cleared after wrapping, so the finally block disposes only connections
                // that were never handed out.
                var returnCon = new ClientItemDatabaseConnection(sqlCon);
                sqlCon = null;
                return returnCon;
            }
            catch (SQLiteException sqle)
            {
                // The failed connection is disposed now and sqlCon reset, so the retry below can
                // reuse the variable. The finally block then disposes only a retry connection that
                // fails before being wrapped.
                var sqlConCache = sqlCon;
                sqlCon = null;
                sqlConCache?.Dispose();

                if (sqle.ErrorCode == (int)SQLiteErrorCode.CantOpen)
                {
                    // CheckSchema logs instead of throwing, so if it can't create the file, the
                    // reopen below throws and that error reaches the caller.
                    CheckSchema(); // Create the database

                    sqlCon = new SQLiteConnection(_connection + ";FailIfMissing=True;");
                    sqlCon.OpenAndReturn();
                    ConfigureConnection(sqlCon);

                    var returnCon = new ClientItemDatabaseConnection(sqlCon);
                    sqlCon = null;
                    return returnCon;
                }
                else if (sqle.ErrorCode == (int)SQLiteErrorCode.Corrupt || sqle.ErrorCode == (int)SQLiteErrorCode.NotADb)
                {
                    // DealWithCorruption renames the file and creates a fresh schema. If the
                    // rename fails it returns early, and the reopen below targets the same file.
                    DealWithCorruption(); // Backup, delete, and recreate

                    sqlCon = new SQLiteConnection(_connection + ";FailIfMissing=True;");
                    sqlCon.OpenAndReturn();
                    ConfigureConnection(sqlCon);

                    var returnCon = new ClientItemDatabaseConnection(sqlCon);
                    sqlCon = null;
                    return returnCon;
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                sqlCon?.Dispose();
            }
        }

        private void ConfigureConnection(SQLiteConnection con)
        {
            con.ExecuteNonQuery($@"PRAGMA busy_timeout=5000;");

            if (CoreManagementAgent.GetSqliteWalMode())
            {
                con.ExecuteNonQuery($@"PRAGMA synchronous=NORMAL;");
            }
        }

        /// <summary>
        /// Returns true only after finding corruption and moving the file aside. integrity_check
        /// yields a single ok row for a healthy file and otherwise one row per problem, all logged
        /// together. No rows, or a SQLite error other than Corrupt, count as healthy and return
        /// false.
        /// </summary>
        private bool CheckCorruptionState(SQLiteConnection db)
        {
            try
            {
                using (var dr = db.ExecuteReader("pragma integrity_check;"))
                {
                    if (dr.Read())
                    {
                        var firstResult = dr.GetString(0);
                        if (string.Equals(firstResult, "ok", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return false;
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine($"ClientItemDatabase CheckCorruptionState returned corrupted:");
                            sb.AppendLine(firstResult);
                            while (dr.Read())
                            {
                                sb.AppendLine(dr.GetString(0));
                            }
                            Logger.Error(sb.ToString());
                        }
                    }
                    else
                    {
                        Logger.Error($"ClientItemDatabase CheckCorruptionState pragma check returned no results");
                        return false;
                    }
                }
                // Close the connection.
                db.Close();
                // Backup and delete the database
                DealWithCorruption();
                return true;
            }
            catch (SQLiteException sqlex)
            {
                if (sqlex.ErrorCode == (int)SQLiteErrorCode.Corrupt)
                {
                    Logger.Error($"ClientItemDatabase CheckCorruptionState detected Sqlite Corruption via exception");
                    // Close the connection.
                    db.Close();
                    // Backup and delete the database
                    DealWithCorruption();
                    return true;
                }
                else
                {
                    Logger.Exception(sqlex, $"Failed to CheckCorruptionState due to sqlite error");
                }
            }
            return false;
        }

        /// <summary>
        /// Renames the file with a local-time suffix ending in .corrupt, keeping it for inspection,
        /// then creates a fresh schema at the original path. If the rename fails, nothing is
        /// recreated and the method returns. Errors from CheckSchema are ignored.
        /// </summary>
        private void DealWithCorruption()
        {
            try
            {
                // move the db file aside and suffix it with .corrupt
                var newFilename = $"{_fileLocation}.{DateTime.Now:_yyyyMd_HHmmss_ffff}.corrupt";

                File.Move(_fileLocation, newFilename);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"Failed to move corrupt DB");
                return;
            }
            try
            {
                // Create a new database
                CheckSchema();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the directory, the file and every table and index if absent. All statements
        /// except the view use IF NOT EXISTS, so repeated calls leave existing data in place.
        /// Errors are logged and not thrown, so callers learn of a failure only when they next open
        /// or query.
        /// </summary>
        private void CheckSchema()
        {
            try
            {
                string databaseDirPath = Path.GetDirectoryName(_fileLocation);

                if (!Directory.Exists(databaseDirPath))
                {
                    Directory.CreateDirectory(databaseDirPath);
                }

                // Opened without FailIfMissing, so SQLite creates the file when it does not exist.
                using (var db = new SQLiteConnection(_connection + ";Create=True"))
                {
                    db.Open();

                    // Key columns are char(38), the length of a braced Guid string such as the
                    // ones every method binds.
                    db.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS ClientPassword(Guid char(38), PasswordHash char(64), Password text, LastModified timestamp, PRIMARY KEY (Guid));");
                    db.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS ClientItem(Guid char(38), TypeGuid char(38), SubTypeGuid char(38), ClientGuid char(38), ServerHash char(24), ClientHash char(24), Xml text, LastModified timestamp, PRIMARY KEY (Guid));");
                    db.ExecuteNonQuery(@"CREATE INDEX IF NOT EXISTS IDX_ClientItem_Type ON ClientItem (TypeGuid ASC, SubTypeGuid ASC, Guid ASC)");
                    db.ExecuteNonQuery(@"CREATE INDEX IF NOT EXISTS IDX_ClientItem_Guid ON ClientItem (Guid ASC)");
                    db.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS ClientItemDetachedSignatures(Guid char(38), DetachedSignatures text, PRIMARY KEY (Guid));");
                    db.ExecuteNonQuery(@"CREATE INDEX IF NOT EXISTS IDX_CClientItemDetachedSignatures_Guid ON ClientItem (Guid ASC)");

                    db.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS ClientItemRequest(Guid char(38), LastRequested timestamp, PRIMARY KEY (Guid));");
                    db.ExecuteNonQuery(@"CREATE UNIQUE INDEX IF NOT EXISTS IDX_ClientItemRequest_Guid ON ClientItemRequest(Guid);");
                    db.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS ClientItemUnknown(Guid char(38), LastRequested timestamp, PRIMARY KEY (Guid));");
                    db.ExecuteNonQuery(@"CREATE UNIQUE INDEX IF NOT EXISTS IDX_ClientItemUnknown_Guid ON ClientItemUnknown(Guid);");
                    try
                    {
                        // CREATE VIEW is issued without IF NOT EXISTS, so on an existing database
                        // it throws and the catch absorbs the error.
                        db.ExecuteNonQuery(@"CREATE VIEW vClientItem_NoDate AS select Guid, TypeGuid, SubTypeGuid, ClientGuid, ServerHash, ClientHash, Xml from ClientItem");
                    }
                    catch
                    {
                    } // Already exists, that's ok

                    try
                    {
                        // Check if WAL mode should be forced
                        if (CoreManagementAgent.GetSqliteWalMode())
                        {
                            // Enable WAL mode as a general pref
                            db.ExecuteScalar($@"PRAGMA journal_mode=WAL;");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, $"Failed to set sqlite WAL mode");
                    }
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Error($"CClientItemCache::CheckSchema SQLITE Error {ex.ErrorCode} ({ex.Message})");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"ClientItemCache::CheckSchema. Caught unexpected exception");
            }
        }

        /// <summary>
        /// Reads column 0, the Guid, into a list before the reader and then the connection are
        /// disposed, so the caller holds no open database handle.
        /// </summary>
        public List<Guid> GetClientItemsUpdateRequiredList()
        {
            using (var connection = GetConnection())
            {
                using (var dr = GetClientItemsUpdateRequired(connection))
                {
                    return dr.ReadGuidList(0);
                }
            }
        }

        /// <summary>
        /// Stores a user's password hash and already-encrypted password exactly as given, under the
        /// write lock, replacing any earlier row for that user. Returns false when no row was
        /// written or on any error. An error also runs CheckSchema, so tables that don't exist yet
        /// are created before the next call.
        /// </summary>
        public bool SetEncryptedClientPassword(Guid userId, string passwordHash, string encryptedPassword)
        {
            _writeLock.Wait();
            try
            {
                int nrows;
                using (var connection = GetConnection())
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = string.Format($@"INSERT OR REPLACE INTO ClientPassword(Guid, PasswordHash, Password, LastModified) VALUES (@userId, @passwordHash, @encPwd, datetime('now','localtime'))");
                    cmd.Parameters.AddWithValue("userId", userId.ToString("B").ToUpper());
                    cmd.Parameters.AddWithValue("passwordHash", passwordHash);
                    cmd.Parameters.AddWithValue("encPwd", encryptedPassword);

                    // nrows is captured inside the using blocks and checked after the command and
                    // connection are disposed.
                    nrows = cmd.ExecuteNonQuery();
                }

                if (nrows == 0)
                {
                    Logger.Error($"Unable to SetClientPassword (No Rows) for {userId}");
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to SetClientPassword");
                CheckSchema();
            }
            finally
            {
                _writeLock.Release();
            }
            return false;
        }

        /// <summary>
        /// Returns the stored hash, or null when the user has no row or the read fails. A NULL
        /// PasswordHash throws in GetString and also ends as null after the CheckSchema run.
        /// </summary>
        public string GetClientPasswordHash(Guid userId)
        {
            try
            {
                using (var connection = GetConnection())
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = string.Format($@"SELECT PasswordHash from ClientPassword WHERE Guid=@userId");
                    cmd.Parameters.AddWithValue("userId", userId.ToString("B").ToUpper());

                    using (var dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            return dr.GetString(0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, TraceEventType.Warning, $"Failed to get PasswordHash for userId {userId}");

                // Check schema again on the off chance it gets magically fixed.
                CheckSchema();
            }
            return null;
        }

        /// <summary>
        /// Follows the same pattern as GetClientPasswordHash, for the Password column. The text
        /// comes back exactly as stored, still encrypted.
        /// </summary>
        public string GetEncryptedClientPassword(Guid userId)
        {
            try
            {
                using (var connection = GetConnection())
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = string.Format($@"SELECT Password from ClientPassword WHERE Guid=@userId");
                    cmd.Parameters.AddWithValue("userId", userId.ToString("B").ToUpper());

                    using (var dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            return dr.GetString(0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, TraceEventType.Warning, $"Failed to get Password for userId {userId}");

                // Check schema again on the off chance it gets magically fixed.
                CheckSchema();
            }
            return null;
        }
    }
}
