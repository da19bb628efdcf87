/*
 * Builds a user profile in a temp folder holding Chrome, Edge and Firefox extension files and
 * registers it under ProfileList in HKLM. The tests then compare the DiscoveredExtension records
 * produced by the discovery classes, flattened by Describe into pipe-joined strings. The
 * constructor writes a Chrome web-store extension that both tests share. Write turns single quotes
 * into double quotes, so the JSON needs no escaping in source. AddKey records each key it creates,
 * and Dispose deletes those keys and the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Models;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.BrowserExtensions
{
	/// <summary>Browser extensions of the users' Chrome, Edge and Firefox profiles, as Invoke-BrowserExtensionInventory gathers them.</summary>
	public class BrowserExtensionInventoryTests : IDisposable
	{
		private const string ProfileListKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";
		private const string AppPathsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";
		/// <summary>
		/// A made-up SID in the S-1-5-21 form used for ordinary user accounts.
		/// </summary>
		private const string Sid = "S-1-5-21-1018-1018-1018-1018";
		/// <summary>
		/// An App Paths key is created for any of these that lack one before BrowserDetector is
		/// asked for its installed scanners.
		/// </summary>
		private static readonly string[] Browsers = { "chrome.exe", "msedge.exe", "firefox.exe" };

		/// <summary>
		/// The path is temp\Test-&lt;guid&gt;\testuser, so the user name expected below is
		/// "testuser" and Dispose can remove the parent folder.
		/// </summary>
		private readonly string _profile = Path.Combine(Path.GetTempPath(), "Test-" + Guid.NewGuid().ToString("N"), "testuser");
		private readonly List<string> _addedKeys = new List<string>();

		private string Chrome => Path.Combine(_profile, @"AppData\Local\Google\Chrome\User Data", "Default");

		public BrowserExtensionInventoryTests()
		{
			// Only the file's presence matters here; it is written empty.
			Write("NTUSER.DAT", "");
			// The name __MSG_appName__ is resolved through _locales\en\messages.json to "Store
			// Tool".
			Write(Path.Combine(Chrome, "Extensions", "store", "1.0_0", "manifest.json"), "{'name':'__MSG_appName__','version':'1.0','update_url':'https://clients2.google.com/service/update2/crx'}");
			Write(Path.Combine(Chrome, "Extensions", "store", "1.0_0", "_locales", "en", "messages.json"), "{'appName':{'message':'Store Tool'}}");
			// location 1 with from_webstore true is reported as WebStore, and with no
			// disable_reasons the extension is enabled.
			Write(Path.Combine(Chrome, "Secure Preferences"), "{'extensions':{'settings':{'store':{'location':1,'from_webstore':true}}}}");
		}

		[Fact]
		public void ScansTheBrowsersOfARegisteredProfile()
		{
			string edge = Path.Combine(_profile, @"AppData\Local\Microsoft\Edge\User Data", "Default");
			string firefox = Path.Combine(_profile, @"AppData\Roaming\Mozilla\Firefox");
			Write(Path.Combine(edge, "Extensions", "edgeext", "2.1_0", "manifest.json"), "{'name':'Edge Tool','version':'2.1'}");
			// Without extension settings in Secure Preferences, Edge reads Preferences.
			Write(Path.Combine(edge, "Preferences"), "{'extensions':{'settings':{'edgeext':{'location':1,'disable_reasons':[1]}}}}");
			// Path=ab12.default is relative to the Firefox folder, and it becomes the
			// BrowserProfile value.
			Write(Path.Combine(firefox, "profiles.ini"), "[General]\nStartWithLastProfile=1\n\n[Profile0]\nName=default\nIsRelative=1\nPath=ab12.default\n");
			// Of the three add-ons only tool@amo is expected: the theme and the app-builtin-addons
			// entry are left out of the results.
			Write(Path.Combine(firefox, "ab12.default", "extensions.json"), "{'addons':[" +
				"{'id':'tool@amo','type':'extension','version':'3.0','active':true,'sourceURI':'https://addons.mozilla.org/x.xpi','defaultLocale':{'name':'Fox Tool'}}," +
				"{'id':'theme@amo','type':'theme','version':'1','active':true}," +
				"{'id':'builtin@moz','type':'extension','version':'1','active':true,'location':'app-builtin-addons'}]}");
			AddKey(ProfileListKey + @"\" + Sid, _profile);
			// System accounts are never scanned, whatever their profile holds.
			AddKey(ProfileListKey + @"\S-1-5-18-Test", _profile);
			foreach (string browser in Browsers.Where(b => Registry.LocalMachine.OpenSubKey(AppPathsKey + @"\" + b) == null))
				AddKey(AppPathsKey + @"\" + browser, null);

			// Filtering on this profile's path keeps real profiles on the machine out of the
			// result.
			var profiles = new WindowsProfileEnumerator().EnumerateProfiles().Where(p => p.ProfilePath == _profile).ToList();
			// Select is lazy; the scan runs when Assert.Equal enumerates it, and the expected
			// order follows the scanners' order.
			var found = profiles.SelectMany(p => BrowserDetector.GetInstalledScanners().SelectMany(s => s.ScanExtensions(p))).Select(Describe);

			// Mono's emulated registry gives key names in lower case.
			Assert.Equal(new[] { Sid }, profiles.Select(p => p.Sid), StringComparer.OrdinalIgnoreCase);
			// Sequence equality checks order too: Chrome, then Edge, then Firefox.
			Assert.Equal(new[]
			{
				"Chrome|Default|store|Store Tool|1.0|True|WebStore|" + Sid + "|testuser",
				"Edge|Default|edgeext|Edge Tool|2.1|False|Sideloaded|" + Sid + "|testuser",
				"Firefox|ab12.default|tool@amo|Fox Tool|3.0|True|AMO|" + Sid + "|testuser",
			}, found);
		}

		[Fact]
		public void ChromiumReportsTheNewestVersionAndSkipsBrokenAndComponentExtensions()
		{
			// 10.0 must win over 9.0 and 1.0 as a version; an ordinal string compare would pick
			// "9.0_0".
			Write(Path.Combine(Chrome, "Extensions", "store", "10.0_0", "manifest.json"), "{'name':'Store Tool 10','version':'10.0'}");
			Write(Path.Combine(Chrome, "Extensions", "store", "9.0_0", "manifest.json"), "{'name':'Store Tool 9','version':'9.0'}");
			// Truncated JSON, which the scanner must skip rather than fail on.
			Write(Path.Combine(Chrome, "Extensions", "broken", "1.0_0", "manifest.json"), "{'name':");
			Write(Path.Combine(Chrome, "Extensions", "builtin", "1.0_0", "manifest.json"), "{'name':'Component','version':'1.0'}");
			// No settings entry and no locale file, so the name stays raw and the source is
			// Unknown.
			Write(Path.Combine(Chrome, "Extensions", "side", "1.0_0", "manifest.json"), "{'name':'__MSG_missing__','version':'1.0'}");
			// disable_reasons 2 marks store disabled; location 5 makes builtin a component, which
			// is dropped.
			Write(Path.Combine(Chrome, "Secure Preferences"), "{'extensions':{'settings':{'store':{'location':1,'from_webstore':true,'disable_reasons':2},'builtin':{'location':5}}}}");

			// Sorting makes the comparison independent of folder enumeration order.
			var found = new ChromeScanner().ScanExtensions(new UserProfile(Sid, "testuser", _profile)).Select(Describe).OrderBy(d => d);

			Assert.Equal(new[]
			{
				"Chrome|Default|side|__MSG_missing__|1.0|True|Unknown|" + Sid + "|testuser",
				"Chrome|Default|store|Store Tool 10|10.0|False|WebStore|" + Sid + "|testuser",
			}, found);
		}

		public void Dispose()
		{
			// false keeps the delete quiet for keys that are already gone.
			foreach (string key in _addedKeys)
				Registry.LocalMachine.DeleteSubKeyTree(key, false);
			Directory.Delete(Path.GetDirectoryName(_profile), true);
		}

		private static string Describe(DiscoveredExtension e) =>
			string.Join("|", e.Browser, e.BrowserProfile, e.StoreId, e.Name, e.Version, e.Enabled, e.InstallSource, e.UserSid.ToUpperInvariant(), e.UserName);

		private void AddKey(string path, string profileImagePath)
		{
			_addedKeys.Add(path);
			using (var key = Registry.LocalMachine.CreateSubKey(path))
			{
				if (profileImagePath != null)
					key.SetValue("ProfileImagePath", profileImagePath);
			}
		}

		private void Write(string path, string json)
		{
			// Path.Combine returns the second path when it is rooted, so both "NTUSER.DAT" and
			// full paths under _profile work.
			path = Path.Combine(_profile, path);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, json.Replace('\'', '"'));
		}
	}
}
