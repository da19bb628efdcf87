/*
 * Extension methods that run one SQL string on an SQLiteConnection through a throwaway
 * SQLiteCommand, and that drain a SQLiteDataReader into a list taken from one column. The two list
 * readers call Read until it returns false, so the reader is left at its end and cannot be read
 * again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Elderen.Agent.SQLite
{
    public static class ConnectionExtensions
    {
        public static int ExecuteNonQuery(
            this SQLiteConnection _this,
            string query)
        {
            using (var command = new SQLiteCommand(query, _this))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static SQLiteDataReader ExecuteReader(
            this SQLiteConnection _this,
            string query)
        {
            using (var command = new SQLiteCommand(query, _this))
            {
                return command.ExecuteReader();
            }
        }

        public static SQLiteDataReader ExecuteReader(
            this SQLiteConnection _this,
            string query,
            CommandBehavior behavior)
        {
            using (var command = new SQLiteCommand(query, _this))
            {
                return command.ExecuteReader(behavior);
            }
        }

        public static object ExecuteScalar(
            this SQLiteConnection _this,
            string query)
        {
            using (var command = new SQLiteCommand(query, _this))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Rows whose column is NULL are skipped, so the list can be shorter than the row count. An
        /// empty result gives an empty list.
        /// </summary>
        public static List<T> ReadList<T>(
            this SQLiteDataReader _this,
            int column)
        {
            var result = new List<T>();

            while (_this.Read())
            {
                if (!_this.IsDBNull(column))
                {
                    // This is an unboxing cast, so the stored value's runtime type must be exactly
                    // T. For example, a boxed long with T = int throws InvalidCastException.
                    result.Add((T)_this.GetValue(column));
                }
            }

            return result;
        }

        public static List<Guid> ReadGuidList(
            this SQLiteDataReader _this,
            int column)
        {
            var result = new List<Guid>();

            while (_this.Read())
            {
                if (!_this.IsDBNull(column))
                {
                    // GetGuid is used instead of the generic cast so that the reader, not an
                    // unboxing cast, produces the Guid.
                    result.Add(_this.GetGuid(column));
                }
            }

            return result;
        }
    }
}
