/*
 * Tests a private client-item cache from TestClientItemCache. They cover storing and reading raw
 * items, detached signatures, interest registration against a changed server hash, XML signature
 * checks, and recovery from a corrupt database file. The constructor clears the allowed
 * signature-algorithm list and reloads the verifier. Dispose deletes the database and puts the
 * registry value back. Items share type, subtype and class ids drawn once per test run.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Elderen.Agent;
using Elderen.Agent.Security.Cryptography.Algorithms;
using Elderen.Data.Contracts.Agent.ClientItems;
using Xunit;

namespace Security.Tests.ClientItems
{
	/// <summary>The client-item cache (ClientItemManager over the SQLite ClientItemDatabase).</summary>
	public class ClientItemCacheTests : IDisposable
	{
		/// <summary>
		/// Static, so every stored item carries the same TypeId and GetClientItems(TypeId) finds
		/// it.
		/// </summary>
		private static readonly Guid TypeId = Guid.NewGuid();
		private static readonly Guid SubTypeId = Guid.NewGuid();
		private static readonly Guid ClassId = Guid.NewGuid();

		private const string ConfigurationKey = @"SOFTWARE\Elderen\Agent\Configuration";
		private readonly object _priorAllowed;
		private readonly TestClientItemCache _cache;

		public ClientItemCacheTests()
		{
			// Every XML signature algorithm is verified (no allowed-algorithm list configured).
			_priorAllowed = TestRegistry.Set(ConfigurationKey, "allowedClientItemSignatureAlgorithmIds", null);
			// The manager keeps one database per server under CommonApplicationData\Elderen\ClientItems.
			_cache = new TestClientItemCache("g1-test-" + Guid.NewGuid().ToString("N"));
			// Reload must follow the registry change for the verifier to pick up the cleared list.
			AgentResolver.Current.Resolve<IClientItemSignatureVerifier>().Reload();
		}

		public void Dispose()
		{
			_cache.Dispose();
			TestRegistry.Set(ConfigurationKey, "allowedClientItemSignatureAlgorithmIds", _priorAllowed);
		}

		private ClientItem Store(string xml, string hash)
		{
			var item = new ClientItem(Guid.NewGuid(), TypeId, SubTypeId, ClassId, xml, hash);
			// SetClientItems returns true on success; the second argument is passed as true.
			Assert.True(_cache.Manager.ClientDb.SetClientItems(new[] { item }, true));
			return item;
		}

		[Fact]
		public void StoredItemIsReadBackByIdAndType()
		{
			var item = Store("<Setting xmlns=\"urn:g1\"><Value>42</Value></Setting>", "hash-A");

			var read = _cache.Manager.GetRawClientItem(item.ItemId, false);

			Assert.Equal(item.Xml, read.Xml);
			Assert.Equal(TypeId, read.TypeId);
			Assert.Equal(ClassId, read.ClientClassId);
			using (var connection = _cache.Manager.ClientDb.GetConnection())
			using (var reader = _cache.Manager.ClientDb.GetClientItems(TypeId, connection))
			{
				Assert.True(reader.Read());
				// Column 0 of the reader holds the item id.
				Assert.Equal(item.ItemId, reader.GetGuid(0));
			}
		}

		[Fact]
		public void DetachedSignaturesAreStoredWithTheItem()
		{
			var item = new ClientItem(Guid.NewGuid(), TypeId, SubTypeId, ClassId, "<Setting xmlns=\"urn:g1\" />", "hash-D", new[] { "sig-one", "sig-two" });
			Assert.True(_cache.Manager.ClientDb.SetClientItems(new[] { item }, true));

			string detached;
			using (var connection = _cache.Manager.ClientDb.GetConnection())
			{
				// Comes back as XML: a DetachedSignatures root with one child per signature, in
				// the order given.
				detached = _cache.Manager.ClientDb.GetDetachedSignatures(item.ItemId, connection);
			}

			var element = new XmlDocument();
			element.LoadXml(detached);
			Assert.Equal("DetachedSignatures", element.DocumentElement.LocalName);
			Assert.Equal(new[] { "sig-one", "sig-two" }, new[] { element.DocumentElement.ChildNodes[0].InnerText, element.DocumentElement.ChildNodes[1].InnerText });
		}

		[Fact]
		public void NewServerHashMarksItemForDownloadAndHidesStaleCopy()
		{
			var item = Store("<Setting xmlns=\"urn:g1\"><Value>1</Value></Setting>", "hash-A");

			// The server hash hash-B differs from the stored hash-A, so the call returns false,
			// the item is queued for download, and the stale copy reads as null.
			Assert.False(_cache.Manager.RegisterInterest(item.ItemId, TypeId, "hash-B"));

			Assert.Contains(item.ItemId, _cache.Manager.ClientDb.GetClientItemsUpdateRequiredList());
			Assert.Null(_cache.Manager.GetRawClientItem(item.ItemId, false));
		}

		[Fact]
		public void ItemWhoseSignatureDoesNotVerifyIsRefused()
		{
			var doc = new XmlDocument();
			doc.LoadXml("<Setting xmlns=\"urn:g1\"><Value>7</Value></Setting>");
			// Unsigned XML passes, since TestClientItemCache set RequireSignedClientItems to 0.
			Assert.True(_cache.Manager.IsValidClientItem(Guid.NewGuid(), doc.OuterXml, null));

			// Signed with a key that is not among the server certificates.
			var signed = new SignedXml(doc) { SigningKey = new RSACryptoServiceProvider(2048) };
			// An empty URI references the whole document, and the enveloped transform leaves out
			// the signature element itself.
			var reference = new Reference("");
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			signed.AddReference(reference);
			signed.ComputeSignature();
			// The signature is placed inside the item, which is where the check looks for it.
			doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));

			Assert.False(_cache.Manager.IsValidClientItem(Guid.NewGuid(), doc.OuterXml, null));
		}

		[Fact]
		public void CorruptDatabaseIsMovedAsideAndRecreated()
		{
			Store("<Setting xmlns=\"urn:g1\" />", "hash-C");
			// Overwriting with 4096 zero bytes leaves a file that is no valid SQLite database.
			File.WriteAllBytes(_cache.Path, new byte[4096]);

			// Only opening the connection is needed; that is what triggers the move and
			// recreation.
			using (_cache.Manager.ClientDb.GetConnection(true))
			{
			}

			// Exactly one file named <database>.<something>.corrupt must sit beside the path.
			Assert.Single(Directory.GetFiles(Path.GetDirectoryName(_cache.Path), Path.GetFileName(_cache.Path) + ".*.corrupt"));
			// The recreated database is empty, so nothing is queued for download.
			Assert.Empty(_cache.Manager.ClientDb.GetClientItemsUpdateRequiredList());
		}
	}
}
