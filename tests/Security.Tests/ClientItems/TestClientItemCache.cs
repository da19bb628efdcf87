using System;
using Elderen.Agent.ClientItems;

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

		public ClientItemManager Manager { get; }

		public string Path { get; }

		public void Dispose()
		{
			TestRegistry.Set(AmsPolicyKey, "RequireSignedClientItems", _priorSigned);
			TestRegistry.Set(AmsPolicyKey, "BaseUrl", _priorUrl);
			TestFiles.DeleteDatabase(Path);
		}
	}
}
