/*
 * Holds one row of a DataTable as DataField objects keyed by column name, and tracks the row's
 * state. A new row is Detached. DataRowCollection makes it Added when inserted, setting a value
 * turns Unchanged into Modified, and AcceptChanges or RejectChanges bring it back to Unchanged.
 * Each field's error changes are raised as a "HasErrors" PropertyChanged, which DataRowCollection
 * forwards to the table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// A row of a DataTable: one DataField per column, keyed by column name.
	/// </summary>
	public class DataRow : INotifyPropertyChanged
	{
		/// <summary>
		/// Case-insensitive, matching the column-name lookup in DataColumnCollection, so a name
		/// found there is found here too.
		/// </summary>
		private readonly Dictionary<string, DataField> _fields = new Dictionary<string, DataField>(StringComparer.OrdinalIgnoreCase);

		public event PropertyChangedEventHandler PropertyChanged;

		internal DataRow(DataTable table)
			: this(table, null)
		{
		}

		/// <summary>
		/// Values are taken by column ordinal; missing ones are null.
		/// </summary>
		internal DataRow(DataTable table, object[] values)
		{
			Table = table;
			// Stays Detached until DataRowCollection inserts the row, because insertion accepts
			// only detached rows.
			RowState = DataRowState.Detached;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				// Extra values beyond the column count are ignored. For example, 2 columns with
				// values {1} give fields 1 and null.
				AddDataField(i, (values != null && i < values.Length) ? values[i] : null);
			}
		}

		public DataTable Table { get; private set; }

		public DataRowState RowState { get; internal set; }

		public Dictionary<string, DataField> Fields
		{
			get
			{
				return _fields;
			}
		}

		public bool HasChanges
		{
			get
			{
				// Detached rows count as unchanged here.
				return RowState == DataRowState.Added || RowState == DataRowState.Modified;
			}
		}

		public bool HasErrors
		{
			get
			{
				foreach (DataField dataField in _fields.Values)
				{
					if (dataField.HasErrors)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool InEditMode { get; private set; }

		internal bool IsChildRow { get; set; }

		public object this[int columnIndex]
		{
			get
			{
				// The Columns indexers return null for an unknown index or name, and GetField
				// turns that into an ArgumentException.
				return GetField(Table.Columns[columnIndex]).Value;
			}
			set
			{
				SetValue(columnIndex, value);
			}
		}

		public object this[string columnName]
		{
			get
			{
				return GetField(Table.Columns[columnName]).Value;
			}
			set
			{
				SetValue(columnName, value);
			}
		}

		public void EndEdit()
		{
			InEditMode = false;
		}

		public void SetValue(int columnIndex, object value)
		{
			GetField(Table.Columns[columnIndex]).Value = value;
			// Only Unchanged becomes Modified. Added and Detached rows keep their state, so a new
			// row stays Added after edits.
			if (RowState == DataRowState.Unchanged)
			{
				RowState = DataRowState.Modified;
			}
		}

		public void SetValue(string columnName, object value)
		{
			SetValue(Table.Columns[columnName].Ordinal, value);
		}

		public void AcceptChanges()
		{
			foreach (DataField field in _fields.Values)
			{
				field.AcceptChanges();
			}
			// Applies to a row in any state, including Added and Detached.
			RowState = DataRowState.Unchanged;
		}

		/// <summary>
		/// Restores the original values of a modified row; other rows keep their state.
		/// </summary>
		public void RejectChanges()
		{
			if (RowState == DataRowState.Modified)
			{
				foreach (DataField field in _fields.Values)
				{
					field.RejectChanges();
				}
				RowState = DataRowState.Unchanged;
			}
		}

		/// <summary>
		/// Adds a copy of this row, with the same values, to the given table; an unchanged row stays
		/// unchanged, any other is added as new.
		/// </summary>
		internal void Copy(DataTable dataTable)
		{
			object[] values = new object[Table.Columns.Count];
			for (int i = 0; i < values.Length; i++)
			{
				// Reads through the indexer, so values are copied in column order.
				values[i] = this[i];
			}
			DataRow row = new DataRow(dataTable, values);
			// Add marks the copy Added. AcceptChanges then restores Unchanged only when the source
			// was unchanged.
			dataTable.Rows.Add(row);
			if (RowState == DataRowState.Unchanged)
			{
				row.AcceptChanges();
			}
		}

		internal void AddDataField(int ordinal)
		{
			AddDataField(ordinal, null);
		}

		internal void Remove(string columnName)
		{
			DataField field;
			if (_fields.TryGetValue(columnName, out field))
			{
				// Unsubscribing keeps a removed field from raising HasErrors changes for this row.
				field.ErrorsChanged -= Field_ErrorsChanged;
				_fields.Remove(columnName);
			}
		}

		private void AddDataField(int ordinal, object value)
		{
			DataField field = new DataField(Table.Columns[ordinal], value);
			field.ErrorsChanged += Field_ErrorsChanged;
			// Dictionary.Add throws if a field with that column name already exists.
			_fields.Add(field.Column.ColumnName, field);
		}

		private DataField GetField(DataColumn column)
		{
			if (column == null)
			{
				throw new ArgumentException("The column does not belong to this table.");
			}
			return _fields[column.ColumnName];
		}

		private void Field_ErrorsChanged(object sender, EventArgs e)
		{
			// Any field's error change is reported as a change of the whole row's HasErrors.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasErrors"));
		}
	}
}
