using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Elderen.Extensions
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// Will delete any unchanged rows in a given data table.
        /// </summary>
        /// <param name="dt">The DataTable with unchanged rows to delete.</param>
        public static void DeleteUnchangedRows(this DataTable dt)
        {
            // Delete on an Unchanged row only marks it Deleted, so the collection is not altered
            // during enumeration; Added rows would be removed outright, but they are never touched
            // here.
            foreach (DataRow dr in dt.Rows)
            {
                if (dr.RowState == DataRowState.Unchanged)
                {
                    dr.Delete();
                }
            }
        }

        /// <summary>
        /// Will create or find a row from a table via the only primary key on the table, populate the row and will return it.
        /// </summary>
        /// <typeparam name="T">The Type of the parameter.</typeparam>
        /// <param name="table">The DataTable with only one primary key used to create, find, update the given row with the given columnNameValuePairs.</param>
        /// <param name="rowKey">The specified primary key.</param>
        /// <param name="columnNameValuePairs">An array where the even index is the column name and the odd index is the value to populate the row in table with.</param>
        /// <returns></returns>
        public static DataRow CreateOrUpdate<T>(this DataTable table, T rowKey, params object[] columnNameValuePairs)
        {
            // Finds the row by its single-column primary key or appends a new one carrying that
            // key, then applies the name/value pairs.
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (table.PrimaryKey == null || 1 != table.PrimaryKey.Length)
            {
                throw new ArgumentException("The table requires one primary key column.");
            }

            // Length & 1 is nonzero for odd lengths, e.g. 3 pairs-elements fail, 4 pass.
            if (columnNameValuePairs != null && 0 != (columnNameValuePairs.Length & 1))
            {
                throw new ArgumentException("columnNameValuePairs must be even length.");
            }

            DataRow row = table.Rows.Find(rowKey);
            if (row == null)
            {
                row = table.NewRow();
                row[table.PrimaryKey[0]] = rowKey;
                table.Rows.Add(row);
            }

            UpdateRow(row, columnNameValuePairs);

            return row;
        }

        /// <summary>
        /// Will create, find or update the only row of a given table.
        /// </summary>
        /// <param name="table">The specified table which contains, or will add, the given row with updated columns and values.</param>
        /// <param name="columnNameValuePairs">An array where the even index is the column name and the odd index is the value to populate the parameter row with.</param>
        /// <returns></returns>
        public static DataRow CreateOrUpdateSingletonRow(this DataTable table, params object[] columnNameValuePairs)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (columnNameValuePairs != null && 0 != (columnNameValuePairs.Length & 1))
            {
                throw new ArgumentException("columnNameValuePairs must be even length.");
            }

            DataRow row;
            if (table.Rows.Count > 0)
            {
                row = table.Rows[0];

                // delete any remaining rows in case there is more than one row... don't want to create a mess...
                while (table.Rows.Count > 1)
                {
                    table.Rows.RemoveAt(1);
                }
            }
            else
            {
                row = table.NewRow();
                table.Rows.Add(row);
            }

            UpdateRow(row, columnNameValuePairs);

            return row;
        }

        /// <summary>
        /// Will find specified column names in a data row and update them with updated values. Columns not specified will remain the same and will not be affected.
        /// </summary>
        /// <param name="dr">The row with columns to update with the given values.</param>
        /// <param name="columnNameValuePairs">An array where the even index is the column name and the odd index is the value to populate the row with.</param>
        public static void UpdateRow(this DataRow dr, params object[] columnNameValuePairs)
        {
            // Pairs are applied in order, so a later pair for the same column wins.
            if (dr == null)
            {
                throw new ArgumentNullException("dr");
            }

            if (dr.Table == null)
            {
                throw new ArgumentException("dr must belong to a table.", "dr");
            }

            if (columnNameValuePairs != null)
            {
                for (int i = 0; i < columnNameValuePairs.Length; i += 2)
                {
                    object columnNameAsObject = columnNameValuePairs[i];
                    if (columnNameAsObject == null)
                    {
                        throw new InvalidOperationException("Attempted to set a column with a null column name.");
                    }

                    string columnName = columnNameAsObject.ToString();
                    if (string.IsNullOrEmpty(columnName))
                    {
                        throw new InvalidOperationException("Attempted to set a column with an empty column name.");
                    }

                    DataColumn column = dr.Table.Columns[columnName];
                    if (column == null)
                    {
                        throw new InvalidOperationException(
                            string.Format(CultureInfo.InvariantCulture, "Attempted to update column named \"{0}\" which does not belong to the given table", columnName));
                    }

                    object value = columnNameValuePairs[i + 1];

                    // Compensate for Excel date conversion bug:  http://support.microsoft.com/kb/214326
                    if (value is DateTime)
                    {
                        DateTime dtv = (DateTime)value;
                        // Any DateTime with year outside 1901 to 2499 is replaced by null, so it becomes
                        // DBNull or is skipped below.
                        if (dtv.Year <= 1900 || dtv.Year >= 2500)
                        {
                            value = null;
                        }
                    }

                    // A null value on a non-nullable column is skipped silently rather than
                    // throwing, leaving the old value in place.
                    if (value != null || column.AllowDBNull)
                    {
                        if (value == null)
                        {
                            value = DBNull.Value;
                        }
                        else if (typeof(string) == column.DataType && column.MaxLength > 0)
                        {
                            // Strings for length-limited columns are cut to MaxLength instead of
                            // throwing on overflow.
                            value = value.ToString().WithMaxLength(column.MaxLength);
                        }
                        dr[column] = value;
                    }
                }
            }
        }


        /// <summary>
        /// Will delete a row and return the updated set.
        /// </summary>
        /// <typeparam name="T">The Type of the parameter.</typeparam>
        /// <param name="table">The given table param.</param>
        /// <param name="rowKey">The specified key.</param>
        /// <returns></returns>
        public static DataRow Delete<T>(this DataTable table, T rowKey)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (table.PrimaryKey == null || 1 != table.PrimaryKey.Length)
            {
                throw new ArgumentException("The table requires one primary key column.");
            }

            // Remove detaches the row outright instead of marking it Deleted, so no delete is
            // recorded for a later update.
            DataRow row = table.Rows.Find(rowKey);
            if (row != null)
            {
                table.Rows.Remove(row);
            }

            return row;
        }

        /// <summary>
        /// Finds a row in the table according to the primary key values
        /// </summary>
        /// <param name="table">The table too look at, with a primary key defined</param>
        /// <param name="keys">The Primary key values</param>
        /// <returns>The found DataRow - the row may not exist in which case null is returned. If an older row exists
        /// in a different state (such as Deleted) then the older row will be returned</returns>
        /// <exception cref="ArgumentNullException">if the table or keys are null</exception>
        /// <exception cref="ArgumentException">if the table has no primary key or the number of primary keys do not 
        /// match the number of passed keys</exception>
        public static DataRow Find2(this DataTable table, params object[] keys)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            if (keys == null)
            {
                throw new ArgumentNullException("keys");
            }
            if (table.PrimaryKey == null || table.PrimaryKey.Length == 0)
            {
                throw new ArgumentException("Table \"" + table.TableName + "\" has no primary key from which to find rows", "table");
            }
            if (keys.Length != table.PrimaryKey.Length)
            {
                // Lists each key column as name and type so the caller can see the expected key
                // order.
                string message =
                    string.Join(", ",
                                table.PrimaryKey.OfType<DataColumn>().Select(dc => dc.ColumnName + ": " + dc.DataType.Name));
                throw new ArgumentException(
                    string.Format("Given {0} keys, but table \"{1}\" has {2} colums as key: {3}", keys.Length, table.TableName,
                                  table.PrimaryKey.Length, message), "keys");
            }

            return table.Rows.Find(keys);
        }

        /// <summary>
        /// Finds a row in the table with the given primary key values. If no such row is found then it creates a new one
        /// assigning it the given primary key values which are assigned to all the primary key columns of the table.
        /// </summary>
        /// <param name="table">The table to get or add a row from/to</param>
        /// <param name="keys">The key values to update the row with. The number of passed keys should be equal to the 
        /// number of columns in the primary key of this table</param>
        /// <param name="update">The update action to invoke after finding/creating the row. The passed delegate should
        /// return a boolean value to indicate whether a change has been made or not to the row. For example, if you open a
        /// file, and load its records and update the table then this delegate should return true.</param>
        /// <returns>Specifies whether this method did anything that would result in a change due to side-effects (such as adding a row
        /// or calling the update method</returns>
        public static bool AddOrUpdateByPK(this DataTable table, object[] keys, Func<DataRow, bool> update)
        {
            const bool rowIsModified = true;
            if (update == null)
            {
                throw new ArgumentNullException("update");
            }
            DataRow row = table.Find2(keys);
            bool rowIsNew = false;
            bool isChanged = false;
            if (row == null)
            {
                row = table.NewRow();
                rowIsNew = true;
                // Keys are assigned by position, so keys must follow PrimaryKey column order.
                for (int i = 0; i < table.PrimaryKey.Length; i++)
                {
                    DataColumn col = table.PrimaryKey[i];
                    row[col] = keys[i];
                }
            }
            // The update runs before a new row is added, so it can fill required columns first;
            // for new rows the result is always true.
            isChanged |= update(row);

            if (rowIsNew)
            {
                table.Rows.Add(row);
                isChanged |= rowIsModified; // Will be true if a row has been added
            }

            return isChanged;
        }

        /// <summary>
        /// Updates a row's value, but does not update it if the value is the same as the row
        /// </summary>
        /// <param name="row">The row that contains the column</param>
        /// <param name="columnName">The column name</param>
        /// <param name="value">The value to update with</param>
        /// <returns>Returns whether the row was updated</returns>
        public static bool UpdateRowValue(this DataRow row, string columnName, object value)
        {
            // Returns false when nothing changes, so callers can count real edits; a null value
            // stores DBNull.
            if (value == null)
            {
                if (row.IsNull(columnName))
                {
                    return false;
                }

                row[columnName] = DBNull.Value;
                return true;
            }
            else if (row.IsNull(columnName))
            {
                row[columnName] = value;
                return true;
            }
            else if (row[columnName].Equals(value) == false)
            {
                row[columnName] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates a row's value, but does not update it if the value is the same as the row
        /// </summary>
        /// <param name="row">The row that contains the column</param>
        /// <param name="columnName">The column name</param>
        /// <param name="value">The value to update with</param>
        /// <param name="comparer">The comparer to use to compare the new value to the existing, defaults to the EqualityComparer.Default</param>
        /// <returns>Returns whether the row was updated</returns>
        public static bool UpdateRowValue2<T>(this DataRow row, string columnName, object value, IEqualityComparer<T> comparer = null)
        {
            if (value == null)
            {
                if (row.IsNull(columnName))
                {
                    return false;
                }

                row[columnName] = DBNull.Value;
                return true;
            }
            else if (row.IsNull(columnName))
            {
                row[columnName] = value;
                return true;
            }

            if (comparer == null)
            {
                comparer = EqualityComparer<T>.Default;
            }

            var existingValue = row[columnName];
            // Both values are cast to T, so T must be the exact stored type or the cast throws.
            if (comparer.Equals((T)existingValue, (T)value) == false)
            {
                row[columnName] = value;
                return true;
            }

            return false;
        }
    }
}
