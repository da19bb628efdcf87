/*
 * Keeps a table's columns, rows and constraints together and keeps them in step through events.
 * Column schema changes are pushed into every existing row, so rows always carry a field for each
 * column. Row-selection and property-change events from the row collection are forwarded outward,
 * and error notifications refresh a cached HasErrors flag. A primary key assigned between
 * BeginInit and EndInit is held back and applied when EndInit runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// Represents an in-memory cache of data.
	/// </summary>
	public class DataTable : IDataTable, INotifyPropertyChanged
	{
		/// <summary>
		/// Set by BeginInit and cleared by EndInit; while it is set, assigning a non-null primary
		/// key only records it in _delayedSetPrimaryKey.
		/// </summary>
		private bool _fInitInProgress;
		private bool _fInDataLoad;
		private string _tableName;
		private UniqueConstraint _delayedSetPrimaryKey;
		private DataSet _dataset;

		private DataColumnCollection _columns;
		private ConstraintCollection _constraints;
		private UniqueConstraint _primaryKeyConstraint;
		/// <summary>
		/// Cached result of RecalculateErrors, so HasErrors does not have to scan the rows; Clone
		/// copies it as it stands.
		/// </summary>
		private bool _hasErrors;

		private static XNamespace xs = "http://www.w3.org/2001/XMLSchema";
		#region Properties

		public DataSet DataSet { get { return _dataset; } internal set { _dataset = value; } }

		#endregion

		internal event EventHandler<DataSetEventArgs> AnotherRowWasSelected;
		public event PropertyChangedEventHandler PropertyChanged;

		public DataTable()
		{
			_columns = new DataColumnCollection(this);
			// The table listens to its own collections from construction on, so every column or
			// row change reaches the handlers further down.
			_columns.SchemaChanged += new EventHandler<DataSetEventArgs>(DataColumnCollection_SchemaChanged);
			_rows = new DataRowCollection(this, isReadOnly: true);
			_rows.AnotherRowWasSelected += new EventHandler<DataSetEventArgs>(DataRowCollection_AnotherRowWasSelected);
			_rows.PropertyChanged += new PropertyChangedEventHandler(DataRowCollection_PropertyChanged);
			_constraints = new ConstraintCollection(this);
			_tableName = "Table";
		}

		public DataTable(string tableName)
			: this()
		{
			// An empty string is rejected with ArgumentNullException too, the same as the
			// TableName setter.
			if (string.IsNullOrEmpty(tableName))
			{
				throw new ArgumentNullException("tableName");
			}
			this._tableName = tableName;
		}

		#region DataObject

		public DataColumnCollection Columns
		{
			get
			{
				return _columns;
			}
		}

		public ConstraintCollection Constraints
		{
			get
			{
				return _constraints;
			}
		}

		public DataColumn[] PrimaryKey
		{
			get
			{
				if (_primaryKeyConstraint == null)
				{
					return null;
				}
				return _primaryKeyConstraint.Columns;
			}
			set
			{
				// Assigning null is ignored, so this property cannot clear the key; only
				// PrimaryKeyConstraint = null does that.
				if (value == null)
				{
					return;
				}
				// Goes through PrimaryKeyConstraint so that the replacement and deferral rules
				// apply here as well.
				UniqueConstraint myPrimaryKeyConstraint = new UniqueConstraint(value, true);
				PrimaryKeyConstraint = myPrimaryKeyConstraint;
			}
		}

		internal UniqueConstraint PrimaryKeyConstraint
		{
			get
			{
				return _primaryKeyConstraint;
			}
			set
			{
				    // the new value may be null;
				if (_primaryKeyConstraint == value)
				{
					return;
				}

				if (_primaryKeyConstraint != null)
				{
					_primaryKeyConstraint.CanBeRemovedFromCollection(_constraints, true);
					_constraints.Remove(_primaryKeyConstraint);
				}

				if (value != null)
				{
					// The pending key is applied by EndInit; until then _primaryKeyConstraint is
					// left unchanged.
					if (_fInitInProgress)
					{
						_delayedSetPrimaryKey = value;
						return;
					}

					// this is the failure point if the value set is an existing another constraint
					value.CheckCanAddToCollection(_constraints);
					_constraints.Add(value);
					_primaryKeyConstraint = value;
				}
				else
				{
					// Clearing the key also drops any key still waiting for EndInit.
					if (_delayedSetPrimaryKey != null)
					{
						_delayedSetPrimaryKey = null;
					}
					_primaryKeyConstraint = null;
				}
			}
		}

		public bool HasChanges
		{
			get
			{
				// Stops at the first changed row; an empty table reports false.
				for (int i = 0; i < _rows.Count; i++)
				{
					if (_rows[i].HasChanges)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool HasErrors
		{
			get
			{
				return _hasErrors;
			}
		}

		public bool HasNoErrors
		{
			get
			{
				return !_hasErrors;
			}
		}

		public string Name
		{
			get
			{
				return TableName;
			}
		}

		private DataRowCollection _rows;

		public DataRowCollection Rows
		{
			get
			{
				return _rows;
			}
		}

		public string TableName
		{
			get
			{
				return _tableName;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("value");
				}
				this._tableName = value;
			}
		}

		public void AcceptChanges()
		{
			for (int i = 0; i < _rows.Count; i++)
			{
				_rows[i].AcceptChanges();
			}
		}

		/// <summary>
		/// Copies the name, the error flag and a clone of each column, but no rows or constraints,
		/// and no primary key. For example, Clone(true) on "Orders" names the new table
		/// "CopyOfOrders".
		/// </summary>
		public DataTable Clone(bool addPrefix = false)
		{
			DataTable dataTable = new DataTable();
			dataTable._hasErrors = _hasErrors;
			if (addPrefix)
			{
				dataTable.TableName = "CopyOf" + TableName;
			}
			else
			{
				dataTable.TableName = TableName;
			}

			for (int i = 0; i < _columns.Count; i++)
			{
				DataColumn column = _columns[i];
				dataTable._columns.Add(column.Clone());
			}
			return dataTable;
		}

		public IDataTable Copy(bool addPrefix)
		{
			// Builds the schema first so that each row, in order, can copy itself into a table
			// that already has matching columns.
			DataTable dataTable = Clone(addPrefix);
			for (int i = 0; i < _rows.Count; i++)
			{
				this.Rows[i].Copy(dataTable);
			}
			return dataTable;
		}

		public virtual void BeginInit()
		{
			this._fInitInProgress = true;
		}

		public void BeginLoadData()
		{
			this._fInDataLoad = true;
		}

		public virtual void EndInit()
		{
			// The flag is cleared before the pending key is assigned; otherwise the setter would
			// defer it again.
			this._fInitInProgress = false;
			if (_delayedSetPrimaryKey != null)
			{

				PrimaryKeyConstraint = _delayedSetPrimaryKey;
				_delayedSetPrimaryKey = null;
			}
		}

		public void EndLoadData()
		{
			if (_fInDataLoad)
			{
				this._fInDataLoad = false;
			}
		}

		public DataRow LoadDataRow(object[] values, LoadOption loadOption = LoadOption.OverwriteChanges, bool fAcceptChanges = true)
		{
			DataRow row = LoadRow(values, loadOption);
			// With fAcceptChanges left at true, the loaded row is accepted at once.
			if (fAcceptChanges)
			{
				row.AcceptChanges();
			}
			return row;
		}

		/// <summary>
		/// Adds a new row based on the given values to the datatable.
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		private DataRow LoadRow(object[] values, LoadOption loadOption)
		{
			DataRow row = null;

			// The row is built straight from values and appended to Rows.
			row = new DataRow(this, values);
			_rows.Add(row);
			return row;
		}

		public DataRow NewRow()
		{
			// The new row is not added to Rows; the caller must add it.
			return new DataRow(this);
		}

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Raises HasErrors and HasNoErrors only when the cached flag actually flips, so repeated
		/// row notifications do not produce repeated events.
		/// </summary>
		private void RecalculateErrors()
		{
			bool foundErrors = false;
			for (int i = 0; i < _rows.Count; i++)
			{
				if (_rows[i].HasErrors)
				{
					foundErrors = true;
					break;
				}
			}

			if (this._hasErrors != foundErrors)
			{
				this._hasErrors = foundErrors;

				OnPropertyChanged("HasErrors");
				OnPropertyChanged("HasNoErrors");
			}
		}

		public void RejectChanges()
		{
			for (int i = 0; i < _rows.Count; i++)
			{
				_rows[i].RejectChanges();
			}
		}

		internal void SetChildRows(bool value)
		{
			for (int i = 0; i < _rows.Count; i++)
			{
				_rows[i].IsChildRow = value;
			}
		}

		/// <summary>
		/// A rowIndex equal to Rows.Count appends a row, and a larger one throws. With three rows,
		/// index 3 creates a fourth row and index 4 throws. On an empty table any non-negative
		/// index creates the first row.
		/// </summary>
		internal void SetValue(int rowIndex, int columnIndex, object value)
		{
			if (rowIndex < 0)
			{
				throw new ArgumentOutOfRangeException("rowIndex");
			}
			if (Columns[columnIndex] == null)
			{
				throw new ArgumentOutOfRangeException("columnIndex");
			}

			bool isNewRow = false;

			DataRow row = null;

			if (Rows.Count == 0)
			{
				row = NewRow();
				isNewRow = true;
			}
			else if (rowIndex == Rows.Count)
			{
				row = NewRow();
				isNewRow = true;

			}
			else if (rowIndex > Rows.Count)
			{
				throw new ArgumentOutOfRangeException("rowIndex");
			}
			else
			{
				row = Rows[rowIndex];
			}

			// A null value is not written, but a new row is still appended.
			if (value != null)
			{
				row.SetValue(columnIndex, value);
			}

			// The row is added only after its value is set, so it enters the collection already
			// filled in.
			if (isNewRow)
				Rows.Add(row);

		}

		/// <summary>
		/// Uses the same rules for choosing a row as the index overload, but here a null value is
		/// passed on to the row.
		/// </summary>
		public void SetValue(int rowIndex, string columnName, object value)
		{
			if (rowIndex < 0)
			{
				throw new ArgumentOutOfRangeException("rowIndex");
			}
			if (string.IsNullOrEmpty(columnName))
			{
				throw new ArgumentNullException("columnName");
			}
			DataColumn column = Columns[columnName];

			// An unknown column name creates a column on the spot, typed from the runtime type of
			// the value, or as object when the value is null.
			if (column == null)
			{
				column = new DataColumn(columnName, value == null ? typeof(object) : value.GetType());
				Columns.Add(column);
			}

			bool isNewRow = false;

			DataRow row = null;

			if (Rows.Count == 0)
			{
				row = NewRow();
				isNewRow = true;
			}
			else if (rowIndex == Rows.Count)
			{
				row = NewRow();
				isNewRow = true;

			}
			else if (rowIndex > Rows.Count)
			{
				throw new ArgumentOutOfRangeException("rowIndex");
			}
			else
			{
				row = Rows[rowIndex];
			}

			row.SetValue(columnName, value);

			if (isNewRow)
				Rows.Add(row);

		}

		/// <summary>
		/// Event Handler for DataColumnCollection.SchemaChanged. Keeps the fields
		/// of the rows in line with the changed column.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataColumnCollection_SchemaChanged(object sender, DataSetEventArgs e)
		{
			// Each command walks every row; a command not listed here is ignored.
			switch (e.Command)
			{
				case "Add":
					for (int j = 0; j < this.Rows.Count; j++)
					{
						// Add addresses the new field by ordinal, while the other cases look the
						// field up by column name.
						this.Rows[j].AddDataField(e.Column.Ordinal);
					}
					break;

				case "ChangeType":
					for (int k = 0; k < this.Rows.Count; k++)
					{
						this.Rows[k].Fields[e.Column.ColumnName].ChangeType(e.ProposedValue);
					}
					break;

				case "NullValue":
					for (int m = 0; m < this.Rows.Count; m++)
					{
						this.Rows[m].Fields[e.Column.ColumnName].RecalculateErrors();
					}
					break;

				case "Remove":
					for (int i = 0; i < this.Rows.Count; i++)
					{
						this.Rows[i].Remove(e.Column.ColumnName);
					}
					break;
			}
		}

		/// <summary>
		/// A row was selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataRowCollection_AnotherRowWasSelected(object sender, DataSetEventArgs e)
		{
			// Any row still in edit mode is ended before the selection is passed on, so the edits
			// are committed as the selection moves.
			DataRowCollection rows = (DataRowCollection)sender;
			for (int i = 0; i < rows.Count; i++)
			{
				if (rows[i].InEditMode)
				{
					rows[i].EndEdit();
				}
			}
			//propagate event through to the datatable collection
			//and beyond
			if (AnotherRowWasSelected != null)
			{
				AnotherRowWasSelected(sender, e);
			}
		}

		private void DataRowCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{

			// Error changes rebuild the cached flag, which raises its own notifications; every
			// other property name is re-raised with this table as the sender.
			if (e.PropertyName.Contains("HasError"))
			{
				RecalculateErrors();
			}
			else
			{
				if (PropertyChanged != null)
				{
					PropertyChanged(this, e);
				}
			}
		}
		#endregion

	}
}
