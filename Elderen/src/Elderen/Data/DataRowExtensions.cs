/*
 * Extension methods that read typed values out of a DataRow by column name or position, search a
 * row's cells for a string or Guid, find an identifier column, strip underscore-prefixed columns
 * from a table and collect key values. The typed GetValue overloads follow one pattern: reject an
 * empty name, look the column up, require its DataType to equal the out parameter's underlying
 * type exactly, and map a DBNull cell to null. TryGetValue overloads take the same steps but
 * return false instead of throwing for a missing column or a mismatched type, while an empty name
 * still throws. The search and identifier helpers catch any exception and report false. No state
 * is kept between calls; each method reads only the row or table it is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Elderen.Data
{
    public static class DataRowExtensions
    {
        /// <summary>
        /// Throws ArgumentNullException for a null or empty name, ArgumentOutOfRangeException when
        /// the table has no such column, and InvalidCastException when the column is not typed
        /// bool; no conversion from other types is tried. For a bool column holding DBNull the
        /// result is null.
        /// </summary>
        public static void GetValue(this DataRow _this, string columnName, out bool? value)
        {
            if(string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            // The column collection's name indexer returns null for an unknown name instead of
            // throwing, which is why the null check below is needed.
            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentOutOfRangeException("columnName");
            }

            // Preset so that a DBNull cell, which skips the assignment inside the type branch,
            // still yields null.
            value = null;
            // Exact type equality: an Int32 column holding 1 is rejected here rather than read as
            // true.
            if (dc.DataType == typeof(bool))
            {
                // The cell holds a boxed bool, which unboxes directly into bool?.
                if (!_this.IsNull(dc))
                    value = (bool?)_this[dc.Ordinal];
            }
            else
            {
                throw new InvalidCastException("value");
            }
        }

        /// <summary>
        /// Same contract as the bool overload, for columns typed decimal; a double column is
        /// rejected, not converted.
        /// </summary>
        public static void GetValue(this DataRow _this, string columnName, out decimal? value)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentOutOfRangeException("columnName");
            }

            value = null;
            if (dc.DataType == typeof(decimal))
            {
                // Unlike the bool overload this reads the cell by name, so the lookup runs a
                // second time.
                if (!_this.IsNull(dc))
                    value = (decimal?)_this[columnName];
            }
            else
            {
                throw new InvalidCastException("value");
            }
        }

        /// <summary>
        /// Same contract for DateTime columns; the null branch below assigns the out parameter
        /// instead of a preset.
        /// </summary>
        public static void GetValue(this DataRow _this, string columnName, out DateTime? value)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentOutOfRangeException("columnName");
            }

            if (dc.DataType == typeof(DateTime))
            {
                if (!_this.IsNull(dc))
                    value = (DateTime?)_this[columnName];
                else
                    value = null;
            }
            else
            {
                throw new InvalidCastException("value");
            }
        }

        /// <summary>
        /// Same contract for Guid columns; a string column holding Guid text is rejected with
        /// InvalidCastException rather than parsed.
        /// </summary>
        public static void GetValue(this DataRow _this, string columnName, out Guid? value)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentOutOfRangeException("columnName");
            }

            if (dc.DataType == typeof(Guid))
            {
                if (!_this.IsNull(dc))
                    value = (Guid?)_this[columnName];
                else
                    value = null;
            }
            else
            {
                throw new InvalidCastException("value");
            }
        }

        /// <summary>
        /// Same contract for double columns; a float or decimal column is rejected.
        /// </summary>
        public static void GetValue(this DataRow _this, string columnName, out double? value)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentOutOfRangeException("columnName");
            }

            if (dc.DataType == typeof(double))
            {
                if (!_this.IsNull(dc))
                    value = (double?)_this[columnName];
                else
                    value = null;
            }
            else
            {
                throw new InvalidCastException("value");
            }
        }

        /// <summary>
        /// Same contract for Int32 columns; Int16 and Int64 columns are rejected because the type
        /// must match exactly.
        /// </summary>
        public static void GetValue(this DataRow _this, string columnName, out Int32? value)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentOutOfRangeException("columnName");
            }

            if (dc.DataType == typeof(Int32))
            {
                if (!_this.IsNull(dc))
                    value = (Int32?)_this[columnName];
                else
                    value = null;
            }
            else
            {
                throw new InvalidCastException("value");
            }
        }

        /// <summary>
        /// Same contract for Int64 columns; an Int32 column is rejected, not widened.
        /// </summary>
        public static void GetValue(this DataRow _this, string columnName, out Int64? value)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentOutOfRangeException("columnName");
            }

            if (dc.DataType == typeof(Int64))
            {
                if (!_this.IsNull(dc))
                    value = (Int64?)_this[columnName];
                else
                    value = null;
            }
            else
            {
                throw new InvalidCastException("value");
            }
        }

        /// <summary>
        /// An empty cell gives null.
        /// </summary>
        public static void GetValue(this DataRow _this, string columnName, out string value)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentOutOfRangeException("columnName");
            }

            // Only DBNull gives null, so a cell holding an empty string returns that empty string.
            if (dc.DataType == typeof(string))
            {
                value = _this.IsNull(dc) ? null : (string)_this[columnName];
            }
            else
            {
                throw new InvalidCastException("value");
            }
        }

        /// <summary>
        /// Returns true whenever the column exists and is typed bool, even if the cell is DBNull,
        /// so a true result with a null value means an empty cell; false means missing or
        /// mismatched column. An empty name still throws.
        /// </summary>
        public static bool TryGetValue(this DataRow _this, string columnName, out bool? value)
        {
            // Set first so that every return path, including both false ones, leaves the out
            // parameter null.
            value = null;
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                return false;
            }

            if (dc.DataType == typeof(bool))
            {
                if (!_this.IsNull(dc))
                    value = (bool?)_this[dc.Ordinal];
                // True here says only that the column fits the type; callers must still check the
                // value for null.
                return true;
            }

            // A column of another type gives false with value null, not an exception.
            return false;
        }

        /// <summary>
        /// Same try pattern for decimal columns.
        /// </summary>
        public static bool TryGetValue(this DataRow _this, string columnName, out decimal? value)
        {
            value = null;
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                return false;
            }

            value = null;
            if (dc.DataType == typeof(decimal))
            {
                if (!_this.IsNull(dc))
                    value = (decimal?)_this[columnName];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same try pattern for DateTime columns.
        /// </summary>
        public static bool TryGetValue(this DataRow _this, string columnName, out DateTime? value)
        {
            value = null;
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                return false;
            }

            if (dc.DataType == typeof(DateTime))
            {
                if (!_this.IsNull(dc))
                    value = (DateTime?)_this[columnName];
                else
                    value = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same try pattern for Guid columns.
        /// </summary>
        public static bool TryGetValue(this DataRow _this, string columnName, out Guid? value)
        {
            value = null;
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                return false;
            }

            if (dc.DataType == typeof(Guid))
            {
                if (!_this.IsNull(dc))
                    value = (Guid?)_this[columnName];
                else
                    value = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same try pattern for double columns.
        /// </summary>
        public static bool TryGetValue(this DataRow _this, string columnName, out double? value)
        {
            value = null;
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                return false;
            }

            if (dc.DataType == typeof(double))
            {
                if (!_this.IsNull(dc))
                    value = (double?)_this[columnName];
                else
                    value = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same try pattern for Int32 columns.
        /// </summary>
        public static bool TryGetValue(this DataRow _this, string columnName, out Int32? value)
        {
            value = null;
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                return false;
            }

            if (dc.DataType == typeof(Int32))
            {
                if (!_this.IsNull(dc))
                    value = (Int32?)_this[columnName];
                else
                    value = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same try pattern for Int64 columns.
        /// </summary>
        public static bool TryGetValue(this DataRow _this, string columnName, out Int64? value)
        {
            value = null;
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                return false;
            }

            if (dc.DataType == typeof(Int64))
            {
                if (!_this.IsNull(dc))
                    value = (Int64?)_this[columnName];
                else
                    value = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same try pattern for string columns; a DBNull cell returns true with value null, while a
        /// stored empty string comes back as itself.
        /// </summary>
        public static bool TryGetValue(this DataRow _this, string columnName, out string value)
        {
            value = null;
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                return false;
            }

            if (dc.DataType == typeof(string))
            {
                if (!_this.IsNull(dc))
                    value = (string)_this[columnName];
                return true;
            }

            return false;
        }

        // boxing nullable value types (int? for example) will box as the nullable base type 
        // (the object will either be of type int or a null reference)
        // if the underlying value is null, return the nullable type with a value of null.
        // otherwise unbox to the base type and make a nullable out of it.
        public static T GetValue<T>(this DataRow _this, string columnName)
        {
            // A DBNull cell returns default(T): for T = int that is 0, indistinguishable from a
            // stored 0, while for T = int? it is null. The final cast unboxes, so T must match the
            // stored type, for example reading an Int32 column as long throws
            // InvalidCastException.
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            DataColumn dc = _this.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentOutOfRangeException("columnName");
            }

            if (_this.IsNull(dc))
            {
                return default(T);
            }

            return (T)_this[dc.Ordinal];
        }

        /// <summary>
        /// Does no validation of its own; an unknown name is left to the row's indexer to reject.
        /// </summary>
        public static T? GetNullableValue<T>(this DataRow _this, string columnName)
            where T : struct
        {
            object value = _this[columnName];
            // The row indexer reports an empty cell as DBNull.Value, so both that and a plain null
            // are mapped to null.
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            // The unbox needs T to equal the stored type, so reading a decimal cell as double
            // throws InvalidCastException.
            return new T?((T)value);
        }

        /// <summary>
        /// Positional version of the name-based generic read; DBNull likewise gives default(T).
        /// </summary>
        public static T GetValue<T>(this DataRow _this, int columnId)
        {
            if (_this.Table.Columns.Count < columnId)
            {
                throw new ArgumentOutOfRangeException("columnId");
            }

            DataColumn dc = _this.Table.Columns[columnId];

            if (_this.IsNull(dc))
            {
                return default(T);
            }

            return (T)_this[dc.Ordinal];
        }

        /// <summary>
        /// Positional version of GetNullableValue, with the same null and DBNull handling and the
        /// same exact-type unbox.
        /// </summary>
        public static T? GetNullableValue<T>(this DataRow _this, int columnId)
            where T : struct
        {
            if (_this.Table.Columns.Count < columnId)
            {
                throw new ArgumentOutOfRangeException("columnId");
            }

            object value = _this[columnId];
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            return new T?((T)value);
        }

        /// <summary>
        /// 	<para>Tries to get the value of a Guid identifier column in the specified
        ///         DataRow. A Guid identifier column is any column with the name '_ItemId',
        ///         '_ResourceId', 'ItemId', 'ResourceId', '_Id', '_ItemGuid', '_ResourceGuid' or 'Guid'.</para>
        /// 	<para>If one of these columns is encountered and it contains a Guid value, 'rowIdentityId'
        ///         is set to the value of the column and the method returns true. Otherwise 'rowIdentityId'
        ///         is set to Guid.Empty and the method returns false.</para>
        /// </summary>
        /// <param name="row"> The DataRow in which to search for the Identity column. </param>
        /// <param name="rowIdentityId"> The Guid that is the value of the Identity column (if found). </param>
        /// <returns> True if an identifier column is found and has a Guid value. false
        ///     otherwise. </returns>
        public static bool TryGetRowId(this DataRow row, out Guid rowIdentityId)
        {
            // Set before the search so every false return leaves Guid.Empty.
            rowIdentityId = Guid.Empty;

            try
            {
                // Names are tried in a fixed priority order and the first column that exists wins,
                // even if it does not hold a Guid. Example: a table with a string "ItemId" column
                // and a Guid "Guid" column picks "ItemId", finds a string and returns false
                // without trying "Guid".
                DataColumn column =
                       row.Table.Columns["_ItemId"];
                if (column == null)
                {
                    column = row.Table.Columns["_ResourceId"];
                }
                if (column == null)
                {
                    column = row.Table.Columns["ItemId"];
                }
                if (column == null)
                {
                    column = row.Table.Columns["ResourceId"];
                }
                if (column == null)
                {
                    column = row.Table.Columns["_Id"];
                }
                if (column == null)
                {
                    column = row.Table.Columns["_ItemGuid"];
                }
                if (column == null)
                {
                    column = row.Table.Columns["_ResourceGuid"];
                }
                if (column == null)
                {
                    column = row.Table.Columns["Guid"];
                }

                if (column != null)
                {
                    object value = row[column.Ordinal];
                    // A DBNull cell or a value of another type fails this test, so the method
                    // returns false.
                    if (value is Guid)
                    {
                        rowIdentityId = (Guid)value;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// An extension method for DataRow that will check the value in the rows fields
        /// against the supplied string value.
        /// This is useful for Find culturally insencitive strings in the row.
        /// The field values and the supplied value are lower'ed prior to the comparison.
        /// </summary>
        /// <param name="_this"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static bool HasFieldStringValue(this DataRow _this, string Value)
        {
            // Matches a case-folded substring in any cell, using current-culture ToLower on both
            // sides. Example: searching "ab" matches a cell "CAB", and searching "23" matches an
            // Int32 cell 1234 through its ToString. A null search value throws inside the try and
            // yields false.
            try
            {
                string compareString = Value.ToLower();
                foreach (DataColumn dc in _this.Table.Columns)
                {
                    object value = _this[dc.Ordinal];
                    // DBNull is not null, so empty cells reach the ToString branch and give an
                    // empty string, which only an empty search value contains.
                    if (value != null)
                    {
                        // String cells are lowered directly; every other value, including dates
                        // and numbers, is compared through its ToString text.
                        if (dc.DataType == typeof(string) && value is string)
                        {
                            if (((string)value).ToLower().Contains(compareString))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (value.ToString().ToLower().Contains(compareString))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// True when any Guid-typed column holds exactly the given value; other column types are
        /// never compared, so a string column holding the same Guid text does not count.
        /// </summary>
        public static bool HasFieldGuidValue(this DataRow _this, Guid value)
        {
            try
            {
                return _this.Table.Columns
                    .OfType<DataColumn>()
                    .Select(dc => new { dc, objValue = _this[dc.Ordinal] })
                    .Where(a => a.objValue != null && a.objValue != DBNull.Value)
                    .Where(a => a.dc.DataType == typeof(Guid) && (Guid)a.objValue == value)
                    .Select(a => a.dc)
                    .Any();
            }
            catch (Exception)
            {
            }

            return false;
        }

        // removes non-identity hidden (_name) columns from the given datatable
        public static void RemoveNonIdSystemColumns(this DataTable dt)
        {
            // Walks backwards so removing a column does not shift the positions still to be
            // visited, and stops before position 0, so the first column is always kept. Example:
            // columns [_key, Name, _Id, _x] lose _x and _Id, keeping Name and _key.
            for (int i = dt.Columns.Count - 1; i > 0; --i)
            {
                string name = dt.Columns[i].ColumnName;
                // Case-sensitive comparison: only a column named exactly "_id" survives.
                if (name.StartsWith("_") && name != "_id")
                {
                    dt.Columns.Remove(name);
                }
            }
        }

        /// <summary>
        /// Retrieves the key from the given datarow as an array of objects.
        /// </summary>
        public static object[] GetKeyValue(this DataRow row, DataColumn[] key)
        {
            // One entry per key column in the same order; DBNull cells are copied as DBNull, and
            // an empty key array gives an empty result.
            var ret = new object[key.Length];
            for (int i = 0; i < key.Length; i++)
            {
                ret[i] = row[key[i]];
            }
            return ret;
        }
    }
}
