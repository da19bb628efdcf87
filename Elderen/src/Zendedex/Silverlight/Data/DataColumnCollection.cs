using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Zendedex.Silverlight.Data
{
	public class DataColumnCollection : Collection<DataColumn>
	{
		/// <summary>
		/// Raised with "Add" after a column joins (its Ordinal set) and with "Remove" after one
		/// leaves.
		/// </summary>
		internal event EventHandler<DataSetEventArgs> SchemaChanged;

		internal DataColumnCollection(DataTable table) { }

		/// <summary>
		/// Null when the index is out of range.
		/// </summary>
		public new DataColumn this[int index]
		{
			get
			{
				return (index >= 0 && index < Count) ? base[index] : null;
			}
		}

		/// <summary>
		/// Case-insensitive, like DataTableCollection; null when not found.
		/// </summary>
		public DataColumn this[string name]
		{
			get
			{
				foreach (DataColumn column in this)
				{
					if (string.Compare(column.ColumnName, name, true, CultureInfo.InvariantCulture) == 0)
					{
						return column;
					}
				}
				return null;
			}
		}

		protected override void InsertItem(int index, DataColumn item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			if (this[item.ColumnName] != null)
			{
				throw new ArgumentException("A column named '" + item.ColumnName + "' already belongs to this table.");
			}
			base.InsertItem(index, item);
			Renumber();
			OnSchemaChanged("Add", item);
		}

		protected override void RemoveItem(int index)
		{
			DataColumn column = base[index];
			base.RemoveItem(index);
			Renumber();
			column.Ordinal = -1;
			OnSchemaChanged("Remove", column);
		}

		private void Renumber()
		{
			for (int i = 0; i < Count; i++)
			{
				base[i].Ordinal = i;
			}
		}

		private void OnSchemaChanged(string command, DataColumn column)
		{
			SchemaChanged?.Invoke(this, new DataSetEventArgs { Command = command, Column = column });
		}
	}
}
