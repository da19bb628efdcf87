/*
 * Converts between ADO.NET data and plain .NET collections. It reads query results or DataTable
 * columns into lists and sets. It also turns collections of Guids, ids, strings and metadata
 * values into the comma-joined strings, DataTables and SqlDataRecords that SQL Server command
 * parameters take. Most builders drop repeated items and keep the order of first occurrence, so
 * each value reaches the server once. The AddElderenGuidList methods attach these builders' output
 * to a SqlCommand, and GetSqlDbType and GetDbType map CLR types to parameter types. No state is
 * shared between methods; each works only on its arguments.
 */
using Elderen.Parameters;
using Elderen.Serialization;
using Microsoft.SqlServer.Server;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Elderen.Extensions
{
    public static class DataExtensions
    {
        /// <summary>
        /// Executes a string list of items by the first column
        /// </summary>
        /// <param name="command">The command to run</param>
        /// <returns>string Item list</returns>
        public static List<T> ExecuteList<T>(this IDbCommand command)
        {
            // Column index 0 is the first column of the result set.
            return ExecuteList<T>(command, 0);
        }

        /// <summary>
        /// Executes a string list of items
        /// </summary>
        /// <param name="command">The command to run</param>
        /// <param name="column">The column to check against</param>
        /// <returns>string Item list</returns>
        public static List<T> ExecuteList<T>(this IDbCommand command, int column)
        {
            List<T> output = new List<T>();
            using IDataReader dr = command.ExecuteReader();
            while (dr.Read())
            {
                // Rows whose column holds DBNull are skipped, so the list can be shorter than the
                // number of rows returned.
                if (!dr.IsDBNull(column))
                {
                    // This is an unboxing cast, so T must match the stored type exactly: reading
                    // an int column as List<long> throws InvalidCastException.
                    output.Add((T)dr.GetValue(column));
                }
            }
            return output;
        }

        public static ObservableCollection<T> GetObservableCollectionFromColumn<T>(this DataTable data, string columnName)
        {
            // The wrapped list already has duplicates removed by GetListFromColumn.
            return new ObservableCollection<T>(GetListFromColumn<T>(data, columnName));
        }

        public static ObservableCollection<T> GetObservableCollectionFromColumn<T>(this DataRow[] dataRows, string columnName)
        {
            return new ObservableCollection<T>(GetListFromColumn<T>(dataRows, columnName));
        }

        public static List<T> GetListFromColumn<T>(this DataTable data, string columnName)
        {
            // Passes every row returned by the table's Select(), so the DataRow[] overload does
            // all the work.
            return GetListFromColumn<T>(data.Select(), columnName);
        }

        public static List<T> GetListFromColumn<T>(this DataRow[] dataRows, string columnName)
        {
            List<T> output = new List<T>();

            // With no rows there is no table to check the column against, so any column name
            // yields an empty list here.
            if (dataRows.Length == 0)
            {
                return output;
            }
            else if (!dataRows[0].Table.Columns.Contains(columnName))
            {
                // The column is checked only against the first row's table.
                throw new Exception("Specified column name does not exist.");
            }

            foreach (DataRow row in dataRows)
            {
                // The cast unboxes the stored value, so a DBNull cell throws unless T is object.
                T value = (T)row[columnName];
                // The linear search keeps the first occurrence and its position: values 3, 1, 3, 2
                // give [3, 1, 2].
                if (!output.Contains(value))
                {
                    output.Add(value);
                }
            }

            return output;
        }

        public static HashSet<T> GetHashSetFromColumn<T>(this DataTable data, string columnName)
        {
            return GetHashSetFromColumn<T>(data.Select(), columnName);
        }

        public static HashSet<T> GetHashSetFromColumn<T>(this DataRow[] dataRows, string columnName)
        {
            // Unlike the list version, the result is a HashSet, whose enumeration order is not
            // defined.
            HashSet<T> output = new HashSet<T>();

            if (dataRows.Length == 0)
            {
                return output;
            }
            else if (!dataRows[0].Table.Columns.Contains(columnName))
            {
                throw new Exception("Specified column name does not exist.");
            }

            foreach (DataRow row in dataRows)
            {
                T value = (T)row[columnName];
                if (!output.Contains(value))
                {
                    output.Add(value);
                }
            }

            return output;
        }

        /// <summary>
        /// Create a trimmed (and not char-padded) string from non-null items
        /// </summary>
        /// <param name="items">IEnumerable of items</param>
        /// <param name="seperator">The seperator between items</param>
        /// <returns></returns>
        public static string CreateStringFromList(System.Collections.IEnumerable items, string seperator)
        {
            // Duplicates are found with List.Contains, which calls each item's Equals, so items
            // equal by value are written once.
            List<object> itemCheck = new List<object>();
            string output = "";
            foreach (var item in items)
            {
                if (itemCheck.Contains(item))
                {
                    continue;
                }

                string itemString = item.ToString();
                // Every kept item is written with the separator in front of it; the first
                // separator is cut off after the loop.
                output += seperator + itemString;
                itemCheck.Add(item);
            }
            if (output.Length > 0)
            {
                // Cuts off the leading separator: items 1, 2, 1 with separator ", " build ", 1, 2"
                // and return "1, 2". An empty input stays "".
                output = output.Substring(seperator.Length);
            }

            return output;
        }

        /// <summary>
        /// Create a trimmed (and not char-padded) string for SQL parameter list
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string CreateSqlParameterListString<T>(this IEnumerable<T> items)
        {
            var itemCheck = new List<T>();
            string output = "";
            foreach (var item in items)
            {
                if (itemCheck.Contains(item))
                {
                    continue;
                }

                string itemString;
                // Guids are re-parsed from their text and formatted with "D", so each one is
                // written as 32 hex digits in hyphenated groups.
                if (typeof(T) == typeof(Guid))
                {
                    itemString = new Guid(item.ToString()).ToString("D");
                }
                else
                {
                    itemString = item.ToString();
                }

                // Commas inside an item are removed so they cannot be read as list separators:
                // "a,b" becomes "ab".
                itemString = itemString.Replace(",", ""); //clean commas
                output += "," + itemString;
                itemCheck.Add(item);
            }
            // TrimStart removes the leading comma, and also any further leading commas left by
            // items that were empty after cleaning.
            output = output.TrimStart(',');

            return output;
        }

        /// <summary>
        /// Create a trimmed (and not char-padded) string for SQL parameter list
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string CreateSqlParameterKeyValuesString(this Dictionary<string, string> items)
        {
            string output = "";
            foreach (string key in items.Keys)
            {
                var keyString = key.Replace(",", "");            //clean commas
                var valueString = items[key].Replace(",", "");   //clean commas
                // Pairs are written as key;value and joined by commas: {x:1, y:2} gives "x;1,y;2".
                // Only commas are removed, so a semicolon in a key or value stays in the text.
                output += "," + keyString + ";" + valueString;
            }
            output = output.TrimStart(',');

            return output;
        }

        /// <summary>
        /// Create a new ElderenGuidList DataTable from a list of Guids (SQL 2008 User Defined Table Type)
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static DataTable CreateElderenGuidListTable(this IEnumerable<Guid> items)
        {
            // The table and column name must match the ElderenGuidList table type expected by the
            // server.
            DataTable output = new DataTable("ElderenGuidList");
            output.Columns.Add("Guid", typeof(System.Guid));

            var itemCheck = new List<Guid>();
            foreach (Guid item in items)
            {
                if (itemCheck.Contains(item))
                {
                    continue;
                }

                // Each distinct Guid becomes one row, in the order it was first seen.
                output.Rows.Add(new object[] { item.ToString() });
                itemCheck.Add(item);
            }

            return output;
        }

        /// <summary>
        /// Add a ElderenGuidList parameter to a SqlCommand (SQL 2008 User Defined Table Type)
        /// </summary>
        /// <param name="command"></param>
        /// <param name="name"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        [Obsolete("Move to AddElderenGuidListTable")]
        public static SqlParameter AddElderenGuidList(this SqlCommand command, string name, IEnumerable<Guid> items)
        {
            // Forwards unchanged to AddElderenGuidListTable.
            return command.AddElderenGuidListTable(name, items);
        }
        /// <summary>
        /// Add a ElderenGuidList parameter to a SqlCommand (SQL 2008 User Defined Table Type)
        /// </summary>
        /// <param name="command"></param>
        /// <param name="name"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static SqlParameter AddElderenGuidListTable(this SqlCommand command, string name, IEnumerable<Guid> items)
        {
            // A null name is rejected before the parameter collection is searched for it.
            if (name == null) { throw new NoNullAllowedException(); }
            // A second parameter with the same name is refused with an exception rather than
            // added.
            if (command.Parameters.Contains(name))
            {
                throw new Exception(string.Format("A paramater with the specified name '{0}' already exists.", name));
            }

            // A Structured parameter sends the DataTable as a table-valued parameter. TypeName
            // must name the table type defined on the server.
            SqlParameter param = new SqlParameter(name, SqlDbType.Structured);
            param.TypeName = "ElderenGuidList";
            param.Value = items.CreateElderenGuidListTable();
            command.Parameters.Add(param);

            return param;
        }
        /// <summary>
        /// Add a guid list parameter to a SqlCommand (VARCHAR data type - not efficient)
        /// </summary>
        /// <param name="command"></param>
        /// <param name="name"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static SqlParameter AddElderenGuidListString(this SqlCommand command, string name, IEnumerable<Guid> items)
        {
            if (name == null) { throw new NoNullAllowedException(); }
            if (command.Parameters.Contains(name))
            {
                throw new Exception(string.Format("A paramater with the specified name '{0}' already exists.", name));
            }

            // The Guids travel as one comma-joined VarChar string built by
            // CreateSqlParameterGuidListString.
            SqlParameter param = new SqlParameter(name, SqlDbType.VarChar);
            param.Value = items.CreateSqlParameterGuidListString();
            command.Parameters.Add(param);

            return param;
        }

        public static DataTable CreateSqlParameterTable<T>(this IEnumerable<T> items, string tableName, string columnName)
        {
            DataTable output = new DataTable(tableName);
            // The single column is typed as T. When items is null, the table is returned with this
            // column and no rows.
            output.Columns.Add(columnName, typeof(T));

            if (items != null)
            {
                // The HashSet compares items with T's default equality.
                var itemCheck = new HashSet<T>();
                foreach (var item in items)
                {
                    if (itemCheck.Contains(item))
                    {
                        continue;
                    }

                    output.Rows.Add(new object[] { item });
                    itemCheck.Add(item);
                }
            }

            return output;
        }

        public static DataTable CreateSqlParameterGuidsTable(this IEnumerable<Guid> items)
        {
            // The bracketed schema-qualified name is used as the DataTable's name.
            return CreateSqlParameterTable(items, "[Ams].[GuidList]", "Guid");
        }

        public static DataTable CreateSqlParameterOrderedGuidsTable(this IEnumerable<Guid> items)
        {
            DataTable output = new DataTable("OrderedGuidList");
            output.Columns.Add("Guid", typeof(System.Guid));
            output.Columns.Add("Ordinal", typeof(int));
            if (items == null)
            {
                return output;
            }
            var itemCheck = new HashSet<Guid>();
            // The ordinal counts only kept items: A, B, A, C give rows (A,1), (B,2), (C,3).
            int ordinal = 1;
            foreach (Guid item in items)
            {
                if (itemCheck.Contains(item))
                {
                    continue;
                }

                output.Rows.Add(new object[] { item.ToString(), ordinal++ });
                itemCheck.Add(item);
            }

            return output;
        }

        /// <summary>
        /// Column is an index into the source table's columns and defaults to the first. Every
        /// value in that column must be a Guid, because it is cast to Guid.
        /// </summary>
        public static DataTable CreateSqlParameterGuidsTable(this DataTable table, int column = 0)
        {
            DataTable output = new DataTable("GuidsList");
            output.Columns.Add("Guid", typeof(System.Guid));
            if (table == null)
            {
                return output;
            }

            var itemCheck = new HashSet<Guid>();
            foreach (DataRow row in table.Rows)
            {
                // A DBNull or non-Guid cell makes this cast throw InvalidCastException.
                if (itemCheck.Contains((Guid)row[column]))
                {
                    continue;
                }

                output.Rows.Add(new object[] { row[column] });
                itemCheck.Add((Guid)row[column]);
            }

            return output;
        }

        /// <summary>
        /// Create a trimmed (and not char-padded) string for 
        /// a SQL parameter guid list (VARCHAR data type)
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string CreateSqlParameterGuidListString(this IEnumerable<Guid> items)
        {
            StringBuilder output = new StringBuilder();
            if (items == null)
            {
                return string.Empty;
            }

            var itemCheck = new HashSet<Guid>();
            foreach (Guid item in items)
            {
                if (itemCheck.Contains(item))
                {
                    continue;
                }

                // itemCheck holds only the items already written, so a comma goes before every
                // item except the first kept one. A, B, A gives "A,B", with each Guid in the
                // default "D" format.
                if (itemCheck.Count > 0)
                {
                    output.Append(",");
                }

                output.Append(item.ToString());
                itemCheck.Add(item);
            }

            return output.ToString();
        }

        public static DataTable CreateSqlParameterIdTable(this IEnumerable<long> ids)
        {
            // One long column, with one row per distinct id in first-seen order.
            DataTable output = new DataTable("IdList");
            output.Columns.Add("Id", typeof(long));
            if (ids == null)
            {
                return output;
            }

            var itemCheck = new HashSet<long>();
            foreach (var id in ids)
            {
                if (itemCheck.Contains(id))
                {
                    continue;
                }

                output.Rows.Add(new object[] { id });
                itemCheck.Add(id);
            }

            return output;
        }

        public static DataTable CreateSqlParameterIdDateTimeOffsetTable(this IDictionary<long, DateTimeOffset> ids)
        {
            DataTable output = new DataTable("IdDateTimeOffsetList");
            output.Columns.Add("Id", typeof(long));
            output.Columns.Add("Time", typeof(DateTimeOffset));
            if (ids == null)
            {
                return output;
            }

            var itemCheck = new HashSet<long>();
            // Each key/value pair becomes one row holding the id and its time.
            foreach (var kvp in ids)
            {
                if (itemCheck.Contains(kvp.Key))
                {
                    continue;
                }

                output.Rows.Add(new object[] { kvp.Key, kvp.Value });
                itemCheck.Add(kvp.Key);
            }

            return output;
        }

        public static DataTable CreateSqlParameterStringsTable(this IEnumerable<string> items)
        {
            DataTable output = new DataTable("StringsList");
            output.Columns.Add("String", typeof(string));
            if (items == null)
            {
                return output;
            }

            // List.Contains uses string equality, which is ordinal and case-sensitive, so "A" and
            // "a" both get rows.
            var itemCheck = new List<String>();
            foreach (string item in items)
            {
                if (itemCheck.Contains(item))
                {
                    continue;
                }

                output.Rows.Add(new object[] { item });
                itemCheck.Add(item);
            }

            return output;
        }

        public static IEnumerable<SqlDataRecord> CreateUserDefinedTypeDataRecords(this MetadataValueCollection items)
        {
            // One metadata array serves every record. Field indexes 0, 1 and 2 below refer to
            // Name, Value and SerializedValue in this order.
            SqlMetaData[] metaData = new SqlMetaData[]
            {
                        new SqlMetaData("Name", SqlDbType.NVarChar, 255),
                        new SqlMetaData("Value", SqlDbType.Variant),
                        new SqlMetaData("SerializedValue", SqlDbType.Xml),
            };

            var output = new List<SqlDataRecord>();
            // A null collection yields an empty list instead of null.
            if (items == null)
            {
                return output;
            }

            foreach (var mdValue in items)
            {
                var dataRecord = new SqlDataRecord(metaData);
                dataRecord.SetString(0, mdValue.Name.ToString());                         // MD Value Name
                // Each record fills either the Variant field 1 or the Xml field 2, never both.
                // Null values and types accepted by SerializationFactory.IsPrimitive go to field
                // 1. Any other value is written with DataContractSerialize and stored as XML text
                // in field 2.
                if (mdValue.Value == null || SerializationFactory.IsPrimitive(mdValue.Value.GetType()))
                {
                    dataRecord.SetValue(1, mdValue.Value);                                // Variant for Primatives
                }
                else
                {
                    dataRecord.SetString(2, mdValue.Value.DataContractSerialize());       // Serialized Objects
                }

                output.Add(dataRecord);
            }

            return output;
        }

        /// <summary>
        /// Matches exact types only: typeof(int?) or an enum type equals no branch and throws. Both
        /// float and double map to Float.
        /// </summary>
        public static SqlDbType GetSqlDbType(this Type type)
        {
            if (type == typeof(string))
            {
                return SqlDbType.NVarChar;
            }
            else if (type == typeof(Guid))
            {
                return SqlDbType.UniqueIdentifier;
            }
            else if (type == typeof(int))
            {
                return SqlDbType.Int;
            }
            else if (type == typeof(long))
            {
                return SqlDbType.BigInt;
            }
            else if (type == typeof(DateTime))
            {
                return SqlDbType.DateTime;
            }
            else if (type == typeof(float))
            {
                return SqlDbType.Float;
            }
            else if (type == typeof(double))
            {
                return SqlDbType.Float;
            }
            else if (type == typeof(bool))
            {
                return SqlDbType.Bit;
            }
            else if (type == typeof(decimal))
            {
                return SqlDbType.Decimal;
            }

            throw new InvalidOperationException(string.Format("Unknown SqlDbType conversion for type '{0}'", type.FullName));
        }

        /// <summary>
        /// Differs from GetSqlDbType for float, which maps to Single here. Unlisted types, nullable
        /// ones included, throw.
        /// </summary>
        public static DbType GetDbType(this Type type)
        {
            if (type == typeof(string))
            {
                return DbType.String;
            }
            else if (type == typeof(Guid))
            {
                return DbType.Guid;
            }
            else if (type == typeof(int))
            {
                return DbType.Int32;
            }
            else if (type == typeof(long))
            {
                return DbType.Int64;
            }
            else if (type == typeof(DateTime))
            {
                return DbType.DateTime;
            }
            else if (type == typeof(float))
            {
                return DbType.Single;
            }
            else if (type == typeof(double))
            {
                return DbType.Double;
            }
            else if (type == typeof(bool))
            {
                return DbType.Boolean;
            }
            else if (type == typeof(decimal))
            {
                return DbType.Decimal;
            }

            throw new InvalidOperationException(string.Format("Unknown DbType conversion for type '{0}'", type.FullName));
        }

        public static DataTable CreateTable<T>(this IEnumerable<T> ienum, string tableName, Func<T, object[]> rowFunc, params DataColumn[] columns)
        {
            // An empty name is rejected along with null.
            if (String.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException("tableName cannot be null or empty", nameof(tableName));
            }

            DataTable table = new DataTable(tableName);
            if (columns != null)
            {
                foreach (DataColumn column in columns)
                {
                    // Columns are added in the given order. Each object[] from rowFunc must list
                    // its values in that order; for example, columns Id and Name need x => new
                    // object[] { x.Id, x.Name }.
                    table.Columns.Add(column);
                }
            }

            if (ienum != null)
            {
                // rowFunc is required only when there are items, so a null ienum with a null
                // rowFunc returns a table with columns and no rows.
                if (rowFunc == null)
                {
                    throw new ArgumentNullException(nameof(rowFunc));
                }

                foreach (T item in ienum)
                {
                    var row = rowFunc(item);
                    // A null array from rowFunc leaves that item out, so rowFunc can also filter.
                    if (row != null)
                    {
                        table.Rows.Add(row);
                    }
                }
            }

            return table;
        }
    }
}
