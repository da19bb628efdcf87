using System;
using System.Management.Automation;
using System.Threading;
using Elderen.Agent.FileInventory.Automation;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.FileInventory.Filters;
using Elderen.Extensions;
using Security.Tests.ClientItems;
using Xunit;

namespace Security.Tests.FileInventory
{
	/// <summary>Test-FileFilter hands a cached filter item to the native filter.</summary>
	public class TestFileFilterTests
	{
		private const string BaseUrl = "https://filefilter.example.test/ams/";

		[Fact]
		public void AFilterItemReachesTheNativeFilter()
		{
			using (var cache = TestClientItemCache.Attached(BaseUrl))
			{
				var filter = new FileHashFilterContract { ItemId = Guid.NewGuid() };
				Assert.True(cache.Manager.ClientDb.SetClientItems(new[] { new ClientItem(filter.ItemId, Guid.Empty, Guid.Empty, Guid.Empty, filter.DataContractSerialize(), "hash-Test") }, true));
				_ = typeof(TestFileFilter);

				// The native client item is created on an MTA thread (as ClientItemManager requires), through COM,
				// which Mono lacks: the filter item gets that far instead of being refused as no COM client item.
				Exception ex = null;
				var thread = new Thread(() => ex = Record.Exception(() => PowerShell.Create().AddCommand("Test-FileFilter").AddParameter("FileName", "/bin/sh").AddParameter("FileFilterId", filter.ItemId).Invoke()));
				thread.SetApartmentState(ApartmentState.MTA);
				thread.Start();
				thread.Join();

				Assert.IsType<DllNotFoundException>(Assert.IsType<CmdletInvocationException>(ex).InnerException);
			}
		}
	}
}
