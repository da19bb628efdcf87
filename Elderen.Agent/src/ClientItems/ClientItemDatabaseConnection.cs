/*
 * Wraps one SQLite connection for client item storage and turns off the checkpoint SQLite would
 * otherwise run on close, so WAL checkpoints happen only when Checkpoint is called. CreateCommand
 * and Checkpoint throw ObjectDisposedException after Dispose, which clears Connection.
 */
using System;
using System.Data.SQLite;
using Elderen.Agent.SQLite;
using Elderen.Diagnostics;

namespace Elderen.Agent.ClientItems
{
    internal sealed class ClientItemDatabaseConnection : IDisposable
    {
        public SQLiteConnection Connection { get; private set; }

        public ClientItemDatabaseConnection(SQLiteConnection connection)
        {
            // The option is set right after the null check, so commands made through this wrapper
            // run on a connection whose close does not fold the WAL back into the database file.
            Connection = connection ?? throw new ArgumentNullException(nameof(connection));
            Connection.SetConfigurationOption(
                SQLiteConfigDbOpsEnum.SQLITE_DBCONFIG_NO_CKPT_ON_CLOSE,
                true
            );
        }

        public SQLiteCommand CreateCommand()
        {
            if (Connection == null)
                throw new ObjectDisposedException(nameof(ClientItemDatabaseConnection), $"{nameof(Connection)} has been disposed");

            return Connection.CreateCommand();
        }

        public SQLiteTransaction BeginTransaction()
        {
            return Connection.BeginTransaction();
        }

        /// <summary>
        /// Manually triggers a checkpoint of the WAL file.
        /// </summary>
        public void Checkpoint()
        {
            if (Connection == null)
                throw new ObjectDisposedException(nameof(ClientItemDatabaseConnection), $"{nameof(Connection)} has been disposed");

            try
            {
                // With no mode argument SQLite runs a passive checkpoint, copying what it can from
                // the WAL without waiting on other connections.
                Connection.ExecuteScalar("PRAGMA wal_checkpoint");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, $"Failed to execute PRAGMA wal_checkpoint");
                throw;
            }
        }

        public void Dispose()
        {
            var connection = Connection;
            Connection = null; // so there are no exceptions or undefined behavior if a bug causes someone to reuse the reference.
            // A second Dispose call finds Connection already null and does nothing more.
            connection?.Dispose();
            GC.SuppressFinalize(this);
        }

        ~ClientItemDatabaseConnection()
        {
            Dispose();
        }
    }
}
