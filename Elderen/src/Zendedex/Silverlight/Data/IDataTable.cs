using System.Linq;
using System.Data;

namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// Minimal table contract of name, rows and copy. DataTable implements Name by returning
	/// TableName.
	/// </summary>
	public interface IDataTable
	{
		/// <summary>
		/// Gets the name of the table.
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// Gets the collection of rows that belong to this table.
		/// </summary>
		DataRowCollection Rows
		{
			get;
		}

		/// <summary>
		/// Copies the schema for this table from this table into a new <see cref="DataTable"/>, including <see cref="DataRow"/>es based on the state of the rows in the table.
		/// </summary>
		IDataTable Copy(bool addPrefix);

	}
}
