using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Elderen;
using Elderen.Agent.FileInventory.Managers;
using Microsoft.Win32;
using Unity;
using Xunit;

namespace Security.Tests.FileInventory
{
	/// <summary>The security catalog manager's install and uninstall actions over its registry storage.</summary>
	public class SecurityCatalogManagerTests : IDisposable
	{
		private const string Root = @"SOFTWARE\Elderen\Agent\FileInventory\";

		private readonly string _name = Guid.NewGuid().ToString("N") + ".cat";
		// The wintrust stand-in's catalog folder (Windows' CatRoot) of the subsystem below.
		private readonly string _catalog;
		private readonly Downloads _downloads = new Downloads();
		private readonly SecurityCatalogManagerRegistryStorage _storage = new SecurityCatalogManagerRegistryStorage();

		public SecurityCatalogManagerTests()
		{
			var container = new UnityContainer();
			container.RegisterInstance<ISecurityCatalogManagerStorage>(_storage);
			container.RegisterInstance<IDownloadManager>(_downloads);
			ServiceLocation.DefaultUnityContainer = container;
			_catalog = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CatRoot", "{F750E6C3-38EE-11D1-85E5-00C04FC295EE}", _name);

			SetValue("CatalogInfos", "<securityCatalogInfo><name>" + _name + "</name><sha256>ab12</sha256><subsystemId>{F750E6C3-38EE-11D1-85E5-00C04FC295EE}</subsystemId></securityCatalogInfo>");
			SetValue("CatalogActions", "Install");
		}

		public void Dispose()
		{
			foreach (var key in new[] { "CatalogInfos", "CatalogActions", "CatalogStatus", "CatalogDownloads" })
			{
				using (var k = Registry.LocalMachine.CreateSubKey(Root + key))
				{
					k.DeleteValue(_name, false);
				}
			}
			if (Directory.Exists(_catalog))
			{
				Directory.Delete(_catalog);
			}
			File.Delete(_catalog);
		}

		[Fact]
		public void InstallDownloadsAndInstallsTheCatalogThenUnInstallRemovesIt()
		{
			RunOnePass(() => _downloads.Requested.Count == 1);

			var download = _downloads.Requested[0];
			Assert.Equal("Agent/SecurityCatalogs/" + _name, download.Source);
			Assert.True(File.Exists(download.Target));
			Assert.Equal(download.Id, _storage.GetSecurityCatalogDownloadId(_name));
			Assert.Equal(SecurityCatalogStatus.Downloading, _storage.GetSecurityCatalogStatus(_name));

			// Downloaded: the catalog goes into the wintrust stand-in's folder of its subsystem.
			File.WriteAllText(download.Target, "catalog");
			_downloads.Completed = true;
			RunOnePass(() => !File.Exists(download.Target));

			Assert.Equal(SecurityCatalogStatus.Installed, _storage.GetSecurityCatalogStatus(_name));
			Assert.Equal("catalog", File.ReadAllText(_catalog));
			Assert.Null(_storage.GetSecurityCatalogDownloadId(_name));
			Assert.DoesNotContain(_storage.GetSecurityCatalogActions(), a => a.Name == _name);

			SetValue("CatalogActions", "UnInstall");
			RunOnePass(() => !File.Exists(_catalog));

			Assert.DoesNotContain(_name, _storage.GetSecurityCatalogInfoNames());
			Assert.Null(_storage.GetSecurityCatalogStatus(_name));
			Assert.DoesNotContain(_storage.GetSecurityCatalogActions(), a => a.Name == _name);
		}

		[Fact]
		public void InstallKeepsTheActionAndDownloadsAgainWhenTheCatalogCannotBeAdded()
		{
			RunOnePass(() => _downloads.Requested.Count == 1);

			// A folder takes the catalog's place, so adding it fails; the download is dropped (and its
			// file deleted) so the next pass downloads again, and the action stays.
			Directory.CreateDirectory(_catalog);
			_downloads.Completed = true;
			RunOnePass(() => !File.Exists(_downloads.Requested[0].Target));

			Assert.Null(_storage.GetSecurityCatalogDownloadId(_name));
			Assert.Equal(SecurityCatalogStatus.Downloading, _storage.GetSecurityCatalogStatus(_name));
			Assert.Contains(_storage.GetSecurityCatalogActions(), a => a.Name == _name && a.Action == SecurityCatalogAction.Install);
		}

		/// <summary>
		/// Waits for a sign of the pass outside the registry: Mono's registry loses writes to a key
		/// that two threads hold open at once, so it is read only after the worker has stopped.
		/// </summary>
		private static void RunOnePass(Func<bool> done)
		{
			using (var manager = new SecurityCatalogManager())
			{
				manager.Start();
				manager.Process();
				SpinWait.SpinUntil(done, TimeSpan.FromSeconds(20));
				manager.Stop(5000);
			}
		}

		private void SetValue(string key, string value)
		{
			using (var k = Registry.LocalMachine.CreateSubKey(Root + key))
			{
				k.SetValue(_name, value);
			}
		}

		private sealed class Downloads : IDownloadManager
		{
			public readonly List<DownloadInfo> Requested = new List<DownloadInfo>();
			public volatile bool Completed;

			public void Download(DownloadInfo work) => Requested.Add(work);

			public DownloadInfo GetDownload(Guid id) => Requested.Find(d => d.Id == id);

			public DownloadInfoStatus GetDownloadStatus(Guid id) => Completed ? new DownloadInfoStatus(DownloadStatus.Completed, null, null) : new DownloadInfoStatus(DownloadStatus.InProgress, null, null);
		}
	}
}
