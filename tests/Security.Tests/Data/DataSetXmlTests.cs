using System.Data;
using System.Linq;
using Elderen.Data;
using Xunit;

namespace Security.Tests.Data
{
	/// <summary>A DataSet written as XML with its schema and read back.</summary>
	public class DataSetXmlTests
	{
		[Fact]
		public void DataSetRoundTripsWithItsColumnTypes()
		{
			var table = new DataTable("Files");
			table.Columns.Add("Id", typeof(int));
			table.Columns.Add("Name", typeof(string));
			table.PrimaryKey = new[] { table.Columns["Id"] };
			table.Rows.Add(7, "a.exe");
			var dataSet = new DataSet();
			dataSet.Tables.Add(table);

			DataSet read = DataSetXmlReader.DataSetFromXml(dataSet.ToXmlElement(true));

			DataTable readTable = read.Tables["Files"];
			Assert.Equal(typeof(int), readTable.Columns["Id"].DataType);
			Assert.Equal(7, readTable.Rows[0]["Id"]);
			Assert.Equal("a.exe", readTable.Rows[0]["Name"]);
			Assert.Equal(new[] { "Id" }, readTable.PrimaryKey.Select(c => c.ColumnName));
		}

		[Fact]
		public void DataSetWrittenAsAnXElementReadsBack()
		{
			var table = new DataTable("Files");
			table.Columns.Add("Name", typeof(string));
			table.Rows.Add("a.exe");
			var dataSet = new DataSet();
			dataSet.Tables.Add(table);

			DataSet read = DataSetXmlReader.DataSetFromXml(dataSet.ToXElement(true));

			Assert.Equal("a.exe", read.Tables["Files"].Rows[0]["Name"]);
		}

		[Fact]
		public void ALongTextColumnWithACaptionReadsBackAsAColumnAndKeepsItsCaption()
		{
			var table = new DataTable("Files");
			table.Columns.Add("Id", typeof(int));
			DataColumn path = table.Columns.Add("Path", typeof(string));
			path.MaxLength = 1000;
			path.Caption = "File path";
			table.Rows.Add(7, "a.exe");
			var dataSet = new DataSet();
			dataSet.Tables.Add(table);

			DataSet read = DataSetXmlReader.DataSetFromXml(dataSet.ToXElement(true));

			Assert.Equal("File path", path.Caption);
			Assert.Equal(new[] { "Files" }, read.Tables.Cast<DataTable>().Select(t => t.TableName));
			Assert.Equal("a.exe", read.Tables["Files"].Rows[0]["Path"]);
		}
	}
}
