/*
 * Keeps an ordered list of tables, finds them by name without regard to case, and relays each
 * member table's row-selection and property-change events through its own internal events. Add and
 * Remove raise SchemaChanged with the command "Add" or "Remove" before the list itself changes,
 * and they attach or detach the forwarding handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;
using System.Globalization;

namespace Zendedex.Silverlight.Data
{
	public class DataTableCollection : Collection<DataTable>
	{
		internal event EventHandler<DataSetEventArgs> AnotherRowWasSelected;
		internal event EventHandler<DataSetEventArgs> SchemaChanged;
		internal event PropertyChangedEventHandler PropertyChanged;

		internal DataTableCollection() { }

		#region Public Functions

		public DataTable this[string name]
		{
			get
			{
				if (string.IsNullOrEmpty(name))
				{
					throw new ArgumentNullException("name");
				}

				// Both names are upper-cased with the invariant culture, so "orders" finds
				// "Orders". The first match in list order wins, and null is returned when nothing
				// matches.
				string asUpper = name.ToUpper(CultureInfo.InvariantCulture);
				foreach (DataTable myTable in this)
				{
					string compareName = myTable.TableName.ToUpper(CultureInfo.InvariantCulture);

					if (compareName.Equals(asUpper))
					{
						//field found
						return myTable;
					}
				}

				return null;
			}
		}

		public DataTable Add(DataTable dataTable)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			if (string.IsNullOrEmpty(dataTable.TableName))
			{
				// The generated name counts from the current size; with two tables it is "Table3".
				dataTable.TableName = "Table" + (this.Count + 1).ToString();
			}

			dataTable.AnotherRowWasSelected += new EventHandler<DataSetEventArgs>(DataTable_AnotherRowWasSelected);
			dataTable.PropertyChanged += new PropertyChangedEventHandler(DataTable_PropertyChanged);

			DataSetEventArgs args = new DataSetEventArgs();
			args.Command = "Add";

			// SchemaChanged fires before base.Add, so handlers still see the collection without
			// the new table.
			OnSchemaChanged(dataTable, args);

			base.Add(dataTable);

			// A table that already has errors announces HasErrors at once, so listeners start from
			// its current state.
			if (dataTable.HasErrors)
			{
				//set errors to the current state
				DataTable_PropertyChanged(dataTable, new PropertyChangedEventArgs("HasErrors"));
			}

			return dataTable;
		}

		private void OnSchemaChanged(DataTable dataTable, DataSetEventArgs dataSetEventArgs)
		{
			if (SchemaChanged != null)
			{
				SchemaChanged(dataTable, dataSetEventArgs);
			}
		}

		public void Remove(DataTable dataTable)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}

			DataSetEventArgs args = new DataSetEventArgs();
			args.Command = "Remove";
			OnSchemaChanged(dataTable, args);

			// A new delegate for the same method and target removes the handler attached in Add.
			dataTable.AnotherRowWasSelected -= new EventHandler<DataSetEventArgs>(DataTable_AnotherRowWasSelected);
			dataTable.PropertyChanged -= new PropertyChangedEventHandler(DataTable_PropertyChanged);

			base.Remove(dataTable);
		}
		#endregion
		#region Events

		private void DataTable_AnotherRowWasSelected(object sender, DataSetEventArgs e)
		{
			//propagate event through to the datatable collection
			//and beyond
			if (AnotherRowWasSelected != null)
			{
				AnotherRowWasSelected(sender, e);
			}
		}

		private void DataTable_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
			{
				// The collection, not the table, becomes the sender.
				PropertyChanged(this, e);
			}
		}

		#endregion
	}
}
