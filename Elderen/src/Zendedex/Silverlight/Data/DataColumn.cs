using System;

namespace Zendedex.Silverlight.Data
{
	public class DataColumn
	{
		public DataColumn(string columnName, Type dataType)
		{
			if (string.IsNullOrEmpty(columnName))
			{
				throw new ArgumentNullException("columnName");
			}
			ColumnName = columnName;
			DataType = dataType ?? typeof(object);
		}

		public string ColumnName { get; private set; }

		public Type DataType { get; private set; }

		/// <summary>
		/// The position in the table's Columns; -1 until the column is added.
		/// </summary>
		public int Ordinal { get; internal set; } = -1;

		public DataColumn Clone()
		{
			return new DataColumn(ColumnName, DataType);
		}
	}
}
