using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Elderen.Agent;
using Elderen.Agent.ClientItems;
using Elderen.Agent.Security.Cryptography.Algorithms;
using Elderen.Data.Contracts.Agent.ClientItems;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.ClientItems
{
	/// <summary>J29: the client-item cache (ClientItemManager over the SQLite ClientItemDatabase).</summary>
	public class ClientItemCacheTests : IDisposable
	{
		private static readonly Guid TypeId = Guid.NewGuid();
		private static readonly Guid SubTypeId = Guid.NewGuid();
		private static readonly Guid ClassId = Guid.NewGuid();

		private readonly ClientItemManager _manager;
		private readonly string _path;
		private readonly object[] _prior = new object[Settings.Length];

		/// <summary>
		/// An agent attached to a server that allows unsigned client items (the policy defaults to requiring
		/// signatures) and verifies every XML signature algorithm (no allowed-algorithm list configured).
		/// </summary>
		private static readonly (string Key, string Name, object Value)[] Settings =
		{
			(@"SOFTWARE\Policies\Elderen\AMS", "BaseUrl", "https://ams.example.test/ams/"),
			(@"SOFTWARE\Policies\Elderen\AMS", "RequireSignedClientItems", 0),
			(@"SOFTWARE\Elderen\Agent\Configuration", "allowedClientItemSignatureAlgorithmIds", null),
		};

		public ClientItemCacheTests()
		{
			for (var i = 0; i < Settings.Length; i++)
			{
				_prior[i] = TestRegistry.Set(Settings[i].Key, Settings[i].Name, Settings[i].Value);
			}
			AgentHostFixture.EnsureInitialized();
			AgentResolver.Current.Resolve<IClientItemSignatureVerifier>().Reload();
			// The manager keeps one database per server under CommonApplicationData\Elderen\ClientItems.
			_manager = new ClientItemManager { Server = "g1-test-" + Guid.NewGuid().ToString("N") };
			_path = _manager.GetDatabaseLocation();
		}

		public void Dispose()
		{
			for (var i = 0; i < Settings.Length; i++)
			{
				TestRegistry.Set(Settings[i].Key, Settings[i].Name, _prior[i]);
			}
			TestFiles.DeleteDatabase(_path);
		}

		private ClientItem Store(string xml, string hash)
		{
			var item = new ClientItem(Guid.NewGuid(), TypeId, SubTypeId, ClassId, xml, hash);
			Assert.True(_manager.ClientDb.SetClientItems(new[] { item }, true));
			return item;
		}

		[Fact]
		public void StoredItemIsReadBackByIdAndType()
		{
			var item = Store("<Setting xmlns=\"urn:g1\"><Value>42</Value></Setting>", "hash-A");

			var read = _manager.GetRawClientItem(item.ItemId, false);

			Assert.Equal(item.Xml, read.Xml);
			Assert.Equal(TypeId, read.TypeId);
			Assert.Equal(ClassId, read.ClientClassId);
			using (var connection = _manager.ClientDb.GetConnection2())
			using (var reader = _manager.ClientDb.GetClientItems(TypeId, connection))
			{
				Assert.True(reader.Read());
				Assert.Equal(item.ItemId, reader.GetGuid(0));
			}
		}

		[Fact]
		public void NewServerHashMarksItemForDownloadAndHidesStaleCopy()
		{
			var item = Store("<Setting xmlns=\"urn:g1\"><Value>1</Value></Setting>", "hash-A");

			Assert.False(_manager.RegisterInterest(item.ItemId, TypeId, "hash-B"));

			Assert.Contains(item.ItemId, _manager.ClientDb.GetClientItemsUpdateRequiredList());
			Assert.Null(_manager.GetRawClientItem(item.ItemId, false));
		}

		[Fact]
		public void ItemWhoseSignatureDoesNotVerifyIsRefused()
		{
			var doc = new XmlDocument();
			doc.LoadXml("<Setting xmlns=\"urn:g1\"><Value>7</Value></Setting>");
			Assert.True(_manager.IsValidClientItem(Guid.NewGuid(), doc.OuterXml, null));

			// Signed with a key that is not among the server certificates.
			var signed = new SignedXml(doc) { SigningKey = new RSACryptoServiceProvider(2048) };
			var reference = new Reference("");
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			signed.AddReference(reference);
			signed.ComputeSignature();
			doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));

			Assert.False(_manager.IsValidClientItem(Guid.NewGuid(), doc.OuterXml, null));
		}

		[Fact]
		public void CorruptDatabaseIsMovedAsideAndRecreated()
		{
			Store("<Setting xmlns=\"urn:g1\" />", "hash-C");
			File.WriteAllBytes(_path, new byte[4096]);

			using (_manager.ClientDb.GetConnection2(true))
			{
			}

			Assert.Single(Directory.GetFiles(Path.GetDirectoryName(_path), Path.GetFileName(_path) + ".*.corrupt"));
			Assert.Empty(_manager.ClientDb.GetClientItemsUpdateRequiredList());
		}
	}
}
