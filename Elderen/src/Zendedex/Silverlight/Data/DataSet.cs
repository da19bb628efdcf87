/*
 * Holds a collection of tables and keeps each table's DataSet back-reference current as tables are
 * added or removed.
 */
namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// Represents an in-memory cache of tables.
	/// </summary>
	public class DataSet
	{
		private readonly DataTableCollection _tables = new DataTableCollection();

		public DataSet()
		{
			_tables.SchemaChanged += Tables_SchemaChanged;
		}

		public DataTableCollection Tables
		{
			get
			{
				return _tables;
			}
		}

		private void Tables_SchemaChanged(object sender, DataSetEventArgs e)
		{
			// The sender is the table that was added or removed. Add links it to this set and
			// Remove clears the link.
			DataTable table = (DataTable)sender;
			if (e.Command == "Add")
			{
				table.DataSet = this;
			}
			else if (e.Command == "Remove")
			{
				table.DataSet = null;
			}
		}
	}
}
