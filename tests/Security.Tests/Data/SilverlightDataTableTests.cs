using Xunit;
using Zendedex.Silverlight.Data;

namespace Security.Tests.Data
{
	/// <summary>The Silverlight DataTable and its copy.</summary>
	public class SilverlightDataTableTests
	{
		[Fact]
		public void CopyHasPrefixedNameSameColumnsAndIndependentRows()
		{
			var table = new DataTable("Orders");
			table.SetValue(0, "Id", 1);
			table.SetValue(1, "Id", 2);
			table.AcceptChanges();

			var copy = (DataTable)table.Copy(addPrefix: true);
			copy.Rows[0].SetValue("Id", 5);

			Assert.Equal("CopyOfOrders", copy.TableName);
			Assert.Equal(typeof(int), copy.Columns["Id"].DataType);
			Assert.Equal(2, copy.Rows[1]["Id"]);
			Assert.Equal(1, table.Rows[0]["Id"]);
			Assert.True(copy.HasChanges);
			Assert.False(table.HasChanges);
		}
	}
}
