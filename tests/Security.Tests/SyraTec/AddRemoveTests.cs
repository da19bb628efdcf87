/*
 * Seeds four Uninstall subkeys, then runs the utility's private GetProductList through reflection
 * and reads the rows of its private listView1 as pipe-joined subitem texts. Only the two programs
 * that have a DisplayName and no SystemComponent flag are expected in the list. The finally block
 * removes all four keys whether or not the test got that far.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using SyraTec;
using Xunit;

namespace Security.Tests.SyraTec
{
	/// <summary>The Remove Programs Utility lists the programs of the registry's Uninstall key (under Xvfb).</summary>
	public class AddRemoveTests
	{
		private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

		[Fact]
		public void ListsProgramsWithANameAndNotSystemComponents()
		{
			// Lists every name the test may add, so cleanup can delete all of them even if adding
			// stopped partway.
			string[] added = { "TestDated", "TestUndated", "TestSystem", "TestNameless" };
			try
			{
				AddProgram("TestDated", ("DisplayName", "Test Dated Tool"), ("DisplayVersion", "1.2.3"), ("Publisher", "Test Publisher"), ("InstallDate", "20240131"));
				AddProgram("TestUndated", ("DisplayName", "Test Undated Tool"));
				AddProgram("TestSystem", ("DisplayName", "Test System Part"), ("SystemComponent", 1));
				AddProgram("TestNameless", ("DisplayVersion", "9.9"));
				// Without InstallDate, the date is the key's last write time: Mono's key folder's modification time.
				DateTime undatedWritten = Directory.GetLastWriteTimeUtc("/etc/mono/registry/LocalMachine/" + (UninstallKey + @"\TestUndated").ToLowerInvariant().Replace('\\', '/'));

				Helper.Logger = NullLogger.Instance;
				using var form = new AddRemove(NullLogger.Instance);
				// The list is filled in a private method, so reflection calls it without the form
				// ever being shown.
				typeof(AddRemove).GetMethod("GetProductList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
				var listView = (ListView)typeof(AddRemove).GetField("listView1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				var rows = listView.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToList();

				// InstallDate 20240131 becomes that date, formatted with the current culture just
				// as string interpolation formats a DateTime.
				Assert.Contains($"Test Dated Tool|Test Publisher|{new DateTime(2024, 1, 31)}||1.2.3", rows);
				// Publisher and version are empty, and the date falls back to the key folder's
				// write time read above.
				Assert.Contains($"Test Undated Tool||{undatedWritten}||", rows);
				Assert.DoesNotContain(rows, r => r.StartsWith("Test System") || r.Contains("9.9"));
			}
			finally
			{
				// OpenSubKey returns null when the key is missing, hence the ?. below.
				using var uninstall = Registry.LocalMachine.OpenSubKey(UninstallKey, true);
				foreach (string name in added)
				{
					uninstall?.DeleteSubKeyTree(name, false);
				}
			}
		}

		/// <summary>
		/// Creates or opens the key and writes each pair. Flush writes the key to its backing store
		/// before the test reads the key folder's time.
		/// </summary>
		private static void AddProgram(string keyName, params (string Name, object Value)[] values)
		{
			using var key = Registry.LocalMachine.CreateSubKey(UninstallKey + @"\" + keyName);
			foreach (var (name, value) in values)
			{
				key.SetValue(name, value);
			}
			key.Flush();
		}
	}
}
