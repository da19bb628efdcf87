/*
 * Holds a table's rows and maintains their state. Insertion accepts only detached rows of the
 * owning table and marks them Added. Removal marks them Detached again. Row property changes are
 * re-raised through the collection's internal PropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// The rows of a table; forwards each row's property changes.
	/// </summary>
	public class DataRowCollection : Collection<DataRow>
	{
		internal event EventHandler<DataSetEventArgs> AnotherRowWasSelected;
		internal event PropertyChangedEventHandler PropertyChanged;

		private readonly DataTable _table;

		internal DataRowCollection(DataTable table, bool isReadOnly)
		{
			_table = table;
		}

		protected override void InsertItem(int index, DataRow item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			// A row must have been created for this table and must not already be in a collection.
			if (item.Table != _table || item.RowState != DataRowState.Detached)
			{
				throw new ArgumentException("The row belongs to another table or already belongs to this one.");
			}
			base.InsertItem(index, item);
			item.RowState = DataRowState.Added;
			item.PropertyChanged += Row_PropertyChanged;
			// A row that already has errors is announced at once, because no field event will
			// report them.
			if (item.HasErrors)
			{
				Row_PropertyChanged(item, new PropertyChangedEventArgs("HasErrors"));
			}
		}

		protected override void RemoveItem(int index)
		{
			DataRow row = this[index];
			row.PropertyChanged -= Row_PropertyChanged;
			base.RemoveItem(index);
			row.RowState = DataRowState.Detached;
			// Raised after removal so listeners can recount errors. The removed row is the sender.
			Row_PropertyChanged(row, new PropertyChangedEventArgs("HasErrors"));
		}

		private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			PropertyChanged?.Invoke(sender, e);
		}
	}
}
