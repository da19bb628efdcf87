/*
 * Extension methods on IDatabase run a stored procedure or a command and return one column of
 * every row as a typed list, the count of affected rows, or an open reader. Parameters arrive as
 * DBParameter or DBNullableParameter structs, both behind IDBParameter, and each is added as an
 * input parameter with its name, DbType and value. The list methods dispose the reader once ToList
 * has read it to the end, and ExecuteSPList also disposes its command.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;

namespace Elderen.Data
{
    public static class DatabaseExtensions
    {
        public static List<T> ExecuteList<T>(this IDatabase database, DbCommand command, int column = 0)
        {
            using (var reader = database.ExecuteReader(command))
            {
                return ToList<T>(reader, column);

            }
        }

        public static List<T> ExecuteList<T>(this IDatabase database, CommandType commandType, string commandText, int column = 0)
        {
            using (var reader = database.ExecuteReader(commandType, commandText))
            {
                return ToList<T>(reader, column);

            }
        }

        public static List<T> ExecuteSPList<T>(this IDatabase database, string spName,
           params DBParameter[] parameters)
        {
            // Reads the first column.
            return ExecuteSPList<T>(database, spName, 0, parameters);
        }

        public static List<T> ExecuteSPList<T>(this IDatabase database, string spName, int column,
           params DBParameter[] parameters)
        {
            // Disposing the command here happens only after the reader in the inner using is
            // closed, because the list is fully built before either block exits.
            using (var command = database.GetStoredProcCommand(spName))
            {
                if (parameters != null)
                {
                    foreach (var p in parameters)
                    {
                        database.AddInParameter(command, p.Name, p.DbType, p.Value);
                    }
                }

                using (IDataReader reader = database.ExecuteReader(command))
                {
                    return ToList<T>(reader, column);
                }
            }
        }

        /// <summary>
        /// Rows whose column is DBNull are skipped, so the list can be shorter than the row count,
        /// and an empty result gives an empty list. For a value type the cast is an unboxing, so T
        /// must match the column's runtime type exactly: a column returning int read as long throws
        /// InvalidCastException.
        /// </summary>
        public static List<T> ToList<T>(this IDataReader r, int column = 0)
        {
            var list = new List<T>();
            while (r.Read())
            {
                if (!r.IsDBNull(column))
                {
                    list.Add((T)r.GetValue(column));
                }
            }
            return list;
        }

        public static int ExecuteSPNonQuery(this IDatabase database, string spName,
           params IDBParameter[] parameters)
        {
            int affectedRows;

            using (var command = database.GetStoredProcCommand(spName))
            {
                if (parameters != null)
                {
                    foreach (var p in parameters)
                    {
                        database.AddInParameter(command, p.Name, p.DbType, p.Value);
                    }
                }

                // The count comes straight from the command; the parameters are already attached.
                affectedRows = command.ExecuteNonQuery();
            }

            return affectedRows;
        }

        public static int ExecuteSPNonQuery(this IDatabase database, string spName,
          params DBParameter[] parameters)
        {
            IDBParameter[] ip = null;
            if (parameters != null)
            {
                // An array of structs cannot be converted covariantly to an interface array, so
                // each DBParameter is boxed into a new IDBParameter array. A null array stays
                // null, and the other overload then adds no parameters.
                ip = parameters.Cast<IDBParameter>().ToArray();
            }
            return ExecuteSPNonQuery(database, spName, ip);
        }

        /// <summary>
        /// The caller owns both the returned reader and the command passed out. The command is
        /// disposed here only if building it or opening the reader throws, and the exception is
        /// rethrown.
        /// </summary>
        public static IDataReader ExecuteSPReader(this IDatabase database, string spName,
           out DbCommand command,
           params IDBParameter[] parameters)
        {
            command = null;

            try
            {
                command = database.GetStoredProcCommand(spName);

                if (parameters != null)
                {
                    foreach (var p in parameters)
                    {
                        database.AddInParameter(command, p.Name, p.DbType, p.Value);
                    }
                }

                return database.ExecuteReader(command);
            }
            catch
            {
                if (command != null)
                {
                    command.Dispose();
                }
                throw;
            }
        }
    }

    public struct DBParameter : IDBParameter
    {
        string _name;
        public string Name { get { return _name; } }

        DbType _dbType;
        public DbType DbType { get { return _dbType; } }

        object _value;
        public object Value { get { return _value; } }

        /// <summary>
        /// An empty or null name is rejected, and a null value is stored as DBNull.Value so the
        /// provider sends SQL NULL.
        /// </summary>
        public DBParameter(string name, DbType dbType, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name cannot be null or empty.", "name");
            }

            if (value == null)
            {
                value = DBNull.Value;
            }

            _name = name;
            _dbType = dbType;
            _value = value;
        }
    }

    public struct DBNullableParameter<T> : IDBParameter where T : struct
    {
        string _name;
        public string Name { get { return _name; } }

        DbType _dbType;
        public DbType DbType { get { return _dbType; } }

        object _value;
        public object Value { get { return _value; } }

        public DBNullableParameter(string name, DbType dbType, T? value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name cannot be null or empty.", "name");
            }

            _name = name;
            _dbType = dbType;
            // For example, an int? holding 5 stores a boxed 5, and an empty int? stores
            // DBNull.Value.
            _value = value.HasValue ? (object)value.Value : DBNull.Value;
        }
    }
}
