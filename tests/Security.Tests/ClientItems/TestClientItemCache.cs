using System;
using Elderen.Agent.ClientItems;
using Elderen.Agent.Management;
using Microsoft.Win32;

namespace Security.Tests.ClientItems
{
	/// <summary>
	/// A client-item cache of its own (one database per server name) on the agent's container, for an
	/// agent attached to a server that allows unsigned client items (the policy defaults to requiring
	/// signatures). Dispose puts the policy values back and deletes the database.
	/// </summary>
	internal sealed class TestClientItemCache : IDisposable
	{
		private const string AmsPolicyKey = @"SOFTWARE\Policies\Elderen\AMS";
		private readonly object _priorUrl;
		private readonly object _priorSigned;

		public TestClientItemCache(string server, string baseUrl = "https://ams.example.test/ams/")
		{
			_priorUrl = TestRegistry.Set(AmsPolicyKey, "BaseUrl", baseUrl);
			_priorSigned = TestRegistry.Set(AmsPolicyKey, "RequireSignedClientItems", 0);
			try
			{
				AgentHostFixture.EnsureInitialized();
				Manager = new ClientItemManager { Server = server };
				Path = Manager.GetDatabaseLocation();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// The cache of a new platform that the agent is attached to (the default cache of AgentUtil and the
		/// cmdlets); Dispose also forgets the server under KnownServers.
		/// </summary>
		public static TestClientItemCache Attached(string baseUrl)
		{
			var platformId = Guid.NewGuid();
			var cache = new TestClientItemCache(platformId.ToString(), baseUrl) { _attachedUrl = baseUrl };
			CoreManagementAgent.AttachedPlatformId = platformId;
			return cache;
		}

		private string _attachedUrl;

		public ClientItemManager Manager { get; }

		public string Path { get; }

		public void Dispose()
		{
			if (_attachedUrl != null)
			{
				using (var servers = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Elderen\Agent\KnownServers", true))
				{
					servers?.DeleteValue(_attachedUrl, false);
				}
			}
			TestRegistry.Set(AmsPolicyKey, "RequireSignedClientItems", _priorSigned);
			TestRegistry.Set(AmsPolicyKey, "BaseUrl", _priorUrl);
			TestFiles.DeleteDatabase(Path);
		}
	}
}
