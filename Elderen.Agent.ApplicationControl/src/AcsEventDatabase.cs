/*
 * Stores application-control events, user justifications and user messages in a local SQLite file
 * and hands them out in batches for reporting. Every public operation opens its own connection
 * through GetConnection, which creates the directory, file and tables the first time the file is
 * missing. Event and justification rows each own hash rows in a side table, linked by FileFK to
 * the parent ROWID and split by PrimarySecondaryOrParent. Reporting follows a fixed order:
 * GetEventsToReport or GetJustificationsToReport stamps all untagged rows with a batch guid and
 * returns them, then the caller either clears the stamp so the rows go out again later or deletes
 * the batch with its orphaned hashes.
 */
using Elderen.Agent.ApplicationControl.Interop;
using Elderen.Agent.ApplicationControl.Models;
using Elderen.Agent.SQLite;
using Elderen.Diagnostics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;
using Zendedex.Security.Cryptography.Algorithms;

namespace Elderen.Agent.ApplicationControl
{
    public class AcsEventDatabase
    {
        /// <summary>
        /// Base connection string; GetConnection appends FailIfMissing=True and CheckSchema appends
        /// Create=True, so the base itself picks neither behaviour.
        /// </summary>
        private string _connection;
        /// <summary>
        /// Full path of the database file; CheckSchema creates its parent directory when it is
        /// absent.
        /// </summary>
        private string _fileLocation;

        public AcsEventDatabase(string fileLocation)
        {
            _fileLocation = fileLocation;
            // Under this setting GUIDs are stored as text, and because every connection is built
            // from this one string, rows written and queried by this class always use the same
            // GUID format.
            _connection = $@"Data Source={fileLocation};BinaryGUID=False;";          //THE BINARY GUID thing is really important, because it is the difference between doing a byteswap on all guids and it not 
        }

        /// <summary>
        /// Opens a connection that refuses to create the file. SQLite error 14 is the cannot-open
        /// code, which a missing file produces here; in that case CheckSchema builds the directory,
        /// file and tables and the open is tried exactly once more. Any other error, or a second
        /// failure, reaches the caller. Callers own the returned open connection and must dispose
        /// it.
        /// </summary>
        private SQLiteConnection GetConnection()
        {
            try
            {
                return new SQLiteConnection($"{_connection};FailIfMissing=True;").OpenAndReturn();
            }
            catch (SQLiteException e)
            {
                if (e.ErrorCode == 14)          //File not found, possibly missing a schema
                {
                    // CheckSchema logs rather than throws, so if it fails, the retry below is what
                    // raises the error.
                    CheckSchema();
                    return new SQLiteConnection($"{_connection};FailIfMissing=True;").OpenAndReturn();
                }

                //Now throw by default.
                throw;
            }
        }

        /// <summary>
        /// Returns a batch to the unreported pool: rows stamped with guidEvent in both AcEvent and
        /// AcJustification get EventId NULL again, so the next GetEventsToReport or
        /// GetJustificationsToReport claims them once more. The result is the sum of rows changed
        /// in both tables; hash rows are untouched because they hang off ROWID, not EventId. A guid
        /// that matches nothing returns 0.
        /// </summary>
        public int ClearEventsToReport(Guid guidEvent)
        {
            int result;
            using (var con = GetConnection())
            {
                var command = con.CreateCommand();
                command.CommandText = @"UPDATE AcEvent SET EventId = NULL WHERE EventId = @p1";
                command.CommandType = CommandType.Text;
                command.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
                result = command.ExecuteNonQuery();

                var justificationCommand = con.CreateCommand();
                justificationCommand.CommandText = @"UPDATE AcJustification SET EventId = NULL WHERE EventId = @p1";
                justificationCommand.CommandType = CommandType.Text;
                justificationCommand.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
                result += justificationCommand.ExecuteNonQuery();
            }
            return result;

        }

        /// <summary>
        /// Removes a reported batch from both tables. The returned count covers only AcEvent and
        /// AcJustification rows, not the hash rows removed alongside them.
        /// </summary>
        public int DeleteEventsToReport(Guid guidEvent)
        {
            int result;
            using (var con = GetConnection())
            {
                var command = con.CreateCommand();
                command.CommandText = @"DELETE FROM AcEvent WHERE EventId = @p1";
                command.CommandType = CommandType.Text;
                command.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
                result = command.ExecuteNonQuery();

                var clearFileHashCommand = con.CreateCommand();
                // Hash rows are not matched by EventId; any row whose FileFK no longer points at a
                // surviving AcEvent ROWID is removed, which also sweeps hashes left from earlier
                // deletes. It must run after the AcEvent delete so the rows just removed count as
                // missing.
                clearFileHashCommand.CommandText = @"DELETE FROM AcEventFileHash Where FileFK NOT IN (Select ROWID FROM AcEvent)";
                clearFileHashCommand.CommandType = CommandType.Text;
                clearFileHashCommand.ExecuteNonQuery();

                var justificationCommand = con.CreateCommand();
                justificationCommand.CommandText = @"DELETE FROM AcJustification WHERE EventId = @p1";
                justificationCommand.CommandType = CommandType.Text;
                justificationCommand.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
                result += justificationCommand.ExecuteNonQuery();

                var clearJustificationFileHashCommand = con.CreateCommand();
                // Same orphan sweep for justification hashes, run after the AcJustification delete
                // for the same reason.
                clearJustificationFileHashCommand.CommandText = @"DELETE FROM AcJustificationFileHash Where FileFK NOT IN (Select ROWID FROM AcJustification)";
                clearJustificationFileHashCommand.CommandType = CommandType.Text;
                clearJustificationFileHashCommand.ExecuteNonQuery();
            }
            return result;

        }

        /// <summary>
        /// Creates the directory, the database file and all five tables when missing; CREATE TABLE
        /// IF NOT EXISTS leaves existing tables and their data alone on repeated calls. Errors are
        /// logged and swallowed, so the caller only learns of a failure when its next open fails.
        /// It is reached only from GetConnection after an open has failed, not on every connection.
        /// </summary>
        private void CheckSchema()
        {
            try
            {
                //Make sure we have a directory location
                string location = Path.GetDirectoryName(_fileLocation);
                if (!Directory.Exists(location))
                {
                    Directory.CreateDirectory(location);
                }

                //Connect to the database, creating it if it doesn't exist
                using (var con = new SQLiteConnection($"{_connection};Create=True"))
                {
                    con.Open();

                    //Create tables if they don't exist.
                    con.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS AcUserMessage(SessionId int, Title char(256), Message char(4096), Icon int, Timeout int, MessageAdded timestamp, EventId GUID);");
                    // AcEvent declares no key; its implicit ROWID is what hash rows point to
                    // through FileFK, and EventId stays NULL until a reporting batch claims the
                    // row.
                    con.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS AcEvent(FilePath nvarchar(256), UserSid nvarchar(256), PolicyId GUID, Commandline nvarchar(1024), ActionsAppliedUTC timestamp, EventId GUID );");
                    // The composite key allows one hash per algorithm for each file and each
                    // primary, secondary or parent slot. That is why GetHashes can fill a
                    // dictionary keyed by algorithm without duplicate-key clashes, and why
                    // repeated INSERT OR IGNORE calls for the same slot keep the first value.
                    con.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS AcEventFileHash(FileFK int, PrimarySecondaryOrParent int, AlgorithmId GUID, HashBase64 nvarchar(64), primary key (FileFK, PrimarySecondaryOrParent, AlgorithmId));");
                    // Same shape as AcEvent plus the user's Justification text, with its own hash
                    // table on the next line.
                    con.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS AcJustification(FilePath nvarchar(256), UserSid nvarchar(256), PolicyId GUID, Justification char(4096), Commandline nvarchar(1024), ActionsAppliedUTC timestamp, EventId GUID );");
                    con.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS AcJustificationFileHash(FileFK int, PrimarySecondaryOrParent int, AlgorithmId GUID, HashBase64 nvarchar(64), primary key (FileFK, PrimarySecondaryOrParent, AlgorithmId));");
                }
            }
            catch (SQLiteException e)
            {
                Logger.Error("AcsEventDatabase::CheckSchema SQLITE Error {0} ({1})", e.ErrorCode, e.Message);
            }
            catch (Exception e)
            {
                Logger.Exception(e, "AcsEventDatabase::CheckSchema. Caught unexpected exception");
            }
        }



        /// <summary>
        /// Claims every AcEvent row whose EventId is NULL for the batch guidEvent, then reads back
        /// all rows carrying that guid, including rows claimed by an earlier call with the same
        /// guid that were never cleared or deleted. For each row, three hash dictionaries are
        /// loaded with extra queries on the same connection. Rows added after the UPDATE keep
        /// EventId NULL and wait for a later batch. Database errors propagate to the caller.
        /// </summary>
        public IList<ACEventInternal> GetEventsToReport(Guid guidEvent)
        {
            List<ACEventInternal> results = new List<ACEventInternal>();
            using (var con = GetConnection())
            {
                //Mark all events with no event to have this guid
                var setCommand = con.CreateCommand();
                setCommand.CommandText = @"UPDATE AcEvent SET EventId = @p1 WHERE EventId IS NULL";
                setCommand.CommandType = CommandType.Text;
                setCommand.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
                setCommand.ExecuteNonQuery();

                //Then get the events that are somehow marked.
                var command = con.CreateCommand();
                // The column order fixes the ordinal reads below: 0 ROWID, 1 FilePath, 2 UserSid,
                // 3 PolicyId, 4 Commandline, 5 ActionsAppliedUTC. Only Commandline is checked for
                // NULL before reading.
                command.CommandText = @"SELECT ROWID, FilePath, UserSid, PolicyId, Commandline, ActionsAppliedUTC FROM AcEvent WHERE EventId = @p1";
                command.CommandType = CommandType.Text;
                command.Parameters.Add(new SQLiteParameter("@p1", guidEvent));

                //Use DataReader instead of DataTable so we don't loose type information
                using (var dr = command.ExecuteReader())
                {
                    //Take the result of the query and add to the list.
                    while (dr.Read())
                    {
                        //Store away the fileId so that we can get the hashes
                        var fileId = dr.GetInt64(0);

                        //Get the path information
                        var acEvent = new ACEventInternal
                        {
                            FilePath = dr.GetString(1),
                            UserSid = dr.GetString(2),
                            PolicyId = dr.GetGuid(3),
                            Arguments = dr.IsDBNull(4) ? null : dr.GetString(4),
                            ActionsAppliedUTC = new DateTimeOffset(dr.GetDateTime(5))
                        };

                        //Get the database hashes
                        acEvent.FileHahes = GetHashes(con, fileId, PrimarySecondaryOrParent.Primary);
                        // Each slot gets its own dictionary, which is empty rather than null when
                        // no hashes were stored for it.
                        acEvent.SecondaryFileHahes = GetHashes(con, fileId, PrimarySecondaryOrParent.Secondary);
                        acEvent.ParentFileHahes = GetHashes(con, fileId, PrimarySecondaryOrParent.Parent);

                        //Add event to our list.
                        results.Add(acEvent);
                    }
                    return results;
                }
            }
        }

        /// <summary>
        /// Works like GetEventsToReport against AcJustification, reading hashes from
        /// AcJustificationFileHash instead of the default event hash table.
        /// </summary>
        public IList<ACJustificationInternal> GetJustificationsToReport(Guid guidEvent)
        {
            List<ACJustificationInternal> results = new List<ACJustificationInternal>();
            using (var con = GetConnection())
            {
                //Mark all events with no event to have this guid
                var setCommand = con.CreateCommand();
                setCommand.CommandText = @"UPDATE AcJustification SET EventId = @p1 WHERE EventId IS NULL";
                setCommand.CommandType = CommandType.Text;
                setCommand.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
                setCommand.ExecuteNonQuery();

                //Then get the events that are somehow marked.
                var command = con.CreateCommand();
                // The ordinals shift by one from the event query because Justification sits at
                // index 4, so Commandline is read from 5 and the timestamp from 6.
                command.CommandText = @"SELECT ROWID, FilePath, UserSid, PolicyId, Justification, Commandline, ActionsAppliedUTC FROM AcJustification WHERE EventId = @p1";
                command.CommandType = CommandType.Text;
                command.Parameters.Add(new SQLiteParameter("@p1", guidEvent));

                //Use DataReader instead of DataTable so we don't loose type information
                using (var dr = command.ExecuteReader())
                {
                    //Take the result of the query and add to the list.
                    while (dr.Read())
                    {
                        //Store away the fileId so that we can get the hashes
                        var fileId = dr.GetInt64(0);

                        //Get the path information
                        var acj = new ACJustificationInternal
                        {
                            FilePath = dr.GetString(1),
                            UserSid = dr.GetString(2),
                            PolicyId = dr.GetGuid(3),
                            Justification = (dr.IsDBNull(4) ? null : dr.GetString(4)),
                            Arguments = dr.IsDBNull(5) ? null : dr.GetString(5),
                            ActionsAppliedUTC = new DateTimeOffset(dr.GetDateTime(6))
                        };

                        //Get the database hashes
                        acj.FileHahes = GetHashes(con, fileId, PrimarySecondaryOrParent.Primary, "AcJustificationFileHash");
                        // The table name has to be passed explicitly here, since GetHashes
                        // defaults to the event hash table.
                        acj.SecondaryFileHahes = GetHashes(con, fileId, PrimarySecondaryOrParent.Secondary, "AcJustificationFileHash");
                        acj.ParentFileHahes = GetHashes(con, fileId, PrimarySecondaryOrParent.Parent, "AcJustificationFileHash");

                        //Add event to our list.
                        results.Add(acj);
                    }
                    return results;
                }
            }
        }


        /// <summary>
        /// Adds an event corresponding to a file event being blocked / not allowed / whatever.
        /// </summary>
        /// <returns>True if inserted a file event</returns>
        public bool AddEvent(EventProperties evt)
        {
            // Any failure, including a failed open, is logged and turned into false; nothing is
            // thrown to the caller.
            try
            {
                using (var con = GetConnection())
                {
                    var command = con.CreateCommand();
                    // The row starts with EventId NULL, which is what marks it as not yet claimed
                    // by a reporting batch.
                    command.CommandText = @"INSERT OR IGNORE INTO AcEvent(FilePath, UserSid, PolicyId, Commandline, ActionsAppliedUTC, EventId) ";
                    command.CommandText += "VALUES (@p1, @p2, @p3, @p4, @p5, NULL);";
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(new SQLiteParameter("@p1", evt.ProcInfo.FilePath));
                    command.Parameters.Add(new SQLiteParameter("@p2", evt.UserSid));
                    command.Parameters.Add(new SQLiteParameter("@p3", new Guid(evt.PolicyId)));
                    command.Parameters.Add(new SQLiteParameter("@p4", evt.ProcInfo.Commandline));
                    command.Parameters.Add(new SQLiteParameter("@p5", DateTime.Now));
                    // LastInsertRowId, read right after this insert on the same connection, gives
                    // the new row's ROWID, which becomes FileFK for the hash rows written next.
                    command.ExecuteNonQuery();

                    //Cache the fileId
                    var fileID = con.LastInsertRowId;

                    //Add the file hashes
                    AddEventHashes(con, fileID, PrimarySecondaryOrParent.Primary, evt.ProcInfo.FileHashes);

                    //Add the secondary hashes
                    AddEventHashes(con, fileID, PrimarySecondaryOrParent.Secondary, evt.SecondaryFileHashes);

                    //Add parent file hashes
                    AddEventHashes(con, fileID, PrimarySecondaryOrParent.Parent, evt.ParentProcInfo.FileHashes);
                }
                // The result is true even when no hash row was written, because the return values
                // of the hash helpers are ignored.
                return true;
            }
            catch (SQLiteException e)
            {
                Logger.Exception(e, "AcsEventDatabase: AddAction SQLite Error");
            }
            catch (Exception e)
            {
                Logger.Exception(e, "AcsEventDatabase::AddAction. Caught unexpected exception");
            }
            return false;
        }

        /// <summary>
        /// Stores one justification row and its three hash sets in the justification tables; like
        /// AddEvent, it logs and returns false on any failure instead of throwing.
        /// </summary>
        public bool AddJustification(ACJustificationInternal justification)
        {
            try
            {
                using (var con = GetConnection())
                {
                    var command = con.CreateCommand();
                    command.CommandText = @"INSERT OR IGNORE INTO AcJustification(FilePath, UserSid, PolicyId, Justification, Commandline, ActionsAppliedUTC, EventId) VALUES (@p1, @p2, @p3, @p4, @p5, @p6, NULL)";
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(new SQLiteParameter("@p1", justification.FilePath));
                    command.Parameters.Add(new SQLiteParameter("@p2", justification.UserSid));
                    command.Parameters.Add(new SQLiteParameter("@p3", justification.PolicyId));
                    command.Parameters.Add(new SQLiteParameter("@p4", justification.Justification));
                    command.Parameters.Add(new SQLiteParameter("@p5", justification.Arguments));
                    command.Parameters.Add(new SQLiteParameter("@p6", DateTime.Now));
                    // As in AddEvent, the ROWID of this insert becomes FileFK, and the hash calls
                    // below name AcJustificationFileHash so the rows sit beside AcJustification.
                    command.ExecuteNonQuery();


                    //Cache the fileId
                    var fileID = con.LastInsertRowId;

                    //Add the file hashes
                    AddEventHashes(con, fileID, PrimarySecondaryOrParent.Primary, justification.FileHahes, "AcJustificationFileHash");

                    //Add the secondary hashes
                    AddEventHashes(con, fileID, PrimarySecondaryOrParent.Secondary, justification.SecondaryFileHahes, "AcJustificationFileHash");

                    //Add parent file hashes
                    AddEventHashes(con, fileID, PrimarySecondaryOrParent.Parent, justification.ParentFileHahes, "AcJustificationFileHash");
                }
                return true;
            }
            catch (SQLiteException e)
            {
                Logger.Exception(e, "AcsEventDatabase: AddJustification SQLite Error");
            }
            catch (Exception e)
            {
                Logger.Exception(e, "AcsEventDatabase::AddJustification. Caught unexpected exception");
            }
            return false;
        }

        /// <summary>
        /// Add a line to the user messages processed DB
        /// </summary>
        /// <param name="sessionId">The session id of the client's session (if known)</param>
        /// <param name="title">The MessageBox title, as a string</param>
        /// <param name="message">The MessageBox body</param>
        /// <param name="nIcon">The MessageBox icon, as one of the MessageBoxIcons values</param>
        /// <param name="nTimeout">The number of seconds the message box will stay</param>
        /// <returns>True if the message was added</returns>
        public bool AddUserMessage(int sessionId, string title, string message, int nIcon, int nTimeout)
        {
            // The message is queued with EventId NULL; unlike events, messages have no hash rows,
            // and no method in this class reads or clears them.
            try
            {
                using (var con = GetConnection())
                {
                    var command = con.CreateCommand();
                    command.CommandText = @"INSERT OR IGNORE INTO AcUserMessage (SessionId, Title, Message, Icon, Timeout, MessageAdded, EventId) VALUES (@p1, @p2, @p3, @p4, @p5, @p6, NULL)";
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(new SQLiteParameter("@p1", sessionId));
                    command.Parameters.Add(new SQLiteParameter("@p2", title));
                    command.Parameters.Add(new SQLiteParameter("@p3", message));
                    command.Parameters.Add(new SQLiteParameter("@p4", nIcon));
                    command.Parameters.Add(new SQLiteParameter("@p5", nTimeout));
                    command.Parameters.Add(new SQLiteParameter("@p6", DateTime.Now));
                    command.ExecuteNonQuery();


                    long eventID = con.LastInsertRowId;
                }
                return true;
            }
            catch (SQLiteException e)
            {
                Logger.Exception(e, "AcsEventDatabase: AddUserMessage SQLite Error");
            }
            catch (Exception e)
            {
                Logger.Exception(e, "AcsEventDatabase::AddUserMessage. Caught unexpected exception");
            }
            return false;
        }

        /// <summary>
        /// The file name is fixed under the machine-wide common application data folder, so every
        /// instance from GetDatabase points at the same database file.
        /// </summary>
        private static string GetDatabaseLocation()
        {
            string dbFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(dbFolder, @"Elderen\Agent\ACEvents11.db");
        }

        //Simple function to obtain the DB.
        public static AcsEventDatabase GetDatabase()
        {
            // Each call builds a new instance holding only the path strings and no open
            // connection, so several instances on one file can coexist.
            string fileLocation = GetDatabaseLocation();
            return new AcsEventDatabase(fileLocation);
        }

        //Helper function to get the hashes stored for a file
        private Dictionary<Guid, string> GetHashes(SQLiteConnection con, long fileId, PrimarySecondaryOrParent psp, string tableName = "AcEventFileHash")
        {
            // Returns an empty map when nothing matches. The table name is concatenated into the
            // SQL because SQLite parameters cannot stand for identifiers; only FileFK and the slot
            // are bound.
            Dictionary<Guid, string> map = new Dictionary<Guid, string>();
            var command = con.CreateCommand();
            command.CommandText = "SELECT AlgorithmId, HashBase64 FROM " + tableName + " WHERE FileFK = @p1 AND PrimarySecondaryOrParent = @p2";
            command.CommandType = CommandType.Text;
            command.Parameters.Add(new SQLiteParameter("@p1", fileId));
            command.Parameters.Add(new SQLiteParameter("@p2", psp));
            using (var dr = command.ExecuteReader())
            {
                while (dr.Read())
                {
                    // Dictionary.Add would throw on a repeated algorithm, which the table's
                    // composite key rules out for one file and slot.
                    map.Add(dr.GetGuid(0), dr.GetString(1));
                }
            }
            return map;
        }

        /// <summary>
        /// Writes each algorithm and hash pair from a dictionary, returning true if at least one
        /// insert ran and false for a null or empty map. Without a table argument the rows go to
        /// AcJustificationFileHash.
        /// </summary>
        private bool AddEventHashes(SQLiteConnection con, long fileId, PrimarySecondaryOrParent psp, Dictionary<Guid, string> hashes, String tableName = "AcJustificationFileHash")
        {
            Boolean result = false;
            if (hashes != null && hashes.Count > 0)
            {
                foreach (var item in hashes)
                {
                    // A failed pair is logged inside AddHashForAlgorithm and returns false without
                    // stopping the loop, so the remaining pairs are still written.
                    result |= AddHashForAlgorithm(con, tableName, fileId, psp, item.Key, item.Value);
                }
            }
            return result;
        }



        /// <summary>
        /// Writes the seven known hash fields of a Hashes object, using the event hash table by
        /// default. The non-short-circuit | makes all seven calls run even after one returns true,
        /// and empty fields are skipped inside AddHashForAlgorithm. Example: with only Md5 and
        /// Sha256 set, two rows are inserted and the result is true; with all fields empty it is
        /// false.
        /// </summary>
        private bool AddEventHashes(SQLiteConnection con, long fileId, PrimarySecondaryOrParent psp, Hashes hashes, String tableName = "AcEventFileHash")
        {
            return AddHashForAlgorithm(con, tableName, fileId, psp, HashAlgorithms.MD5Id, hashes.Md5) |
            AddHashForAlgorithm(con, tableName, fileId, psp, HashAlgorithms.SHA1Id, hashes.Sha1) |
            AddHashForAlgorithm(con, tableName, fileId, psp, HashAlgorithms.SHA256Id, hashes.Sha256) |
            AddHashForAlgorithm(con, tableName, fileId, psp, HashAlgorithms.SHA384Id, hashes.Sha384) |
            AddHashForAlgorithm(con, tableName, fileId, psp, HashAlgorithms.SHA512Id, hashes.Sha512) |
            AddHashForAlgorithm(con, tableName, fileId, psp, HashAlgorithms.AuthenticodeId, hashes.Authenticode) |
            AddHashForAlgorithm(con, tableName, fileId, psp, HashAlgorithms.Authenticode2Id, hashes.Authenticode2);
        }


        /// <summary>
        /// Inserts one hash row and returns true once the statement runs, including when INSERT OR
        /// IGNORE skipped it because that file, slot and algorithm already exist. A null or empty
        /// hash returns false without a query. Errors are logged and return false, so one bad hash
        /// never aborts the caller's other inserts.
        /// </summary>
        private bool AddHashForAlgorithm(SQLiteConnection con, string tableName, long fileId, PrimarySecondaryOrParent psp, Guid algorithmId, string hash)
        {
            try
            {
                if (string.IsNullOrEmpty(hash))
                {
                    return false;
                }
                var command = con.CreateCommand();
                command.CommandText = "INSERT OR IGNORE INTO " + tableName + "(FileFK,PrimarySecondaryOrParent,AlgorithmId,HashBase64) VALUES (@p1, @p2, @p3, @p4);";
                command.CommandType = CommandType.Text;
                command.Parameters.Add(new SQLiteParameter("@p1", fileId));
                command.Parameters.Add(new SQLiteParameter("@p2", psp));
                command.Parameters.Add(new SQLiteParameter("@p3", algorithmId));
                command.Parameters.Add(new SQLiteParameter("@p4", hash));
                command.ExecuteNonQuery();
                return true;
            }
            catch (SQLiteException sqe)
            {
                Logger.Exception(sqe, $"AcsEventDatabase: AddHashForAlgorithm SQLite Error: {sqe.ErrorCode}");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "AcsEventDatabase::AddHashForAlgorithm. Caught unexpected exception");
            }
            return false;
        }
    }
}
