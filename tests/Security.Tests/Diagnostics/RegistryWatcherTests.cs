using System.Threading;
using Elderen.Win32;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.Diagnostics
{
	/// <summary>The service host recycles its agents when RegistryWatcher reports a change of the Agents key.</summary>
	public class RegistryWatcherTests
	{
		private const string SubKey = @"Software\SecurityTests\RegistryWatcher";

		[Fact]
		public void ValueChangeRaisesRegChangedOnlyOnceEnabled()
		{
			Registry.CurrentUser.CreateSubKey(SubKey).Dispose();
			try
			{
				using (var changed = new ManualResetEventSlim(false))
				using (var watcher = new RegistryWatcher(@"HKEY_CURRENT_USER\" + SubKey))
				{
					watcher.NotifyFilter = RegChangeNotifyFilter.Value;
					watcher.RegChanged += (sender, e) => changed.Set();
					Registry.SetValue(@"HKEY_CURRENT_USER\" + SubKey, "Before", "1");
					Assert.False(changed.Wait(1500));

					watcher.EnableRaisingEvents = true;
					Registry.SetValue(@"HKEY_CURRENT_USER\" + SubKey, "Agent", "Elderen.Agent");
					Assert.True(changed.Wait(10000));
				}
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree(@"Software\SecurityTests");
			}
		}
	}
}
