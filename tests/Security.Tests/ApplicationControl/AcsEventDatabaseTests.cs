using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Elderen.Agent.ApplicationControl;
using Elderen.Agent.ApplicationControl.Interop;
using Elderen.Agent.ApplicationControl.Services;
using Elderen.Agent.Eventing;
using Elderen.Agent.Logging;
using Security.Tests.ClientItems;
using Xunit;
using Zendedex.Security.Cryptography.Algorithms;

namespace Security.Tests.ApplicationControl
{
	/// <summary>ACS events stored in the SQLite event database and sent in claimed batches.</summary>
	public class AcsEventDatabaseTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "i1-acs-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(_folder))
			{
				Directory.Delete(_folder, true);
			}
		}

		private static EventProperties Event(string path) => new EventProperties
		{
			PolicyId = Guid.NewGuid().ToString(),
			PolicySendFeedback = true,
			UserSid = "S-1-5-18",
			ProcInfo = new ProcessInfo { ProcessId = 42, FilePath = path, Commandline = path + " /x", FileHashes = new Hashes { Sha1 = "AQI=", Md5 = "AwQ=" } },
			ParentProcInfo = new ProcessInfo { FileHashes = new Hashes { Sha256 = "BQY=" } },
		};

		[Fact]
		public void SendApplicationControlEventsKeepsEventsPendingWhenTheBatchCannotBeSent()
		{
			AgentHostFixture.EnsureInitialized();
			var location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Elderen\Agent\ACEvents11.db");
			TestFiles.DeleteDatabase(location);
			try
			{
				// As the event processor hands a feedback event from the ACS to its database handler.
				new AcsDatabaseEventProcessorHandler(new ApplicationLog()).ProcessEvent(Event("/opt/blocked.exe"));

				// No agent certificate or platform here: SendEvent throws, so the claim is released.
				var output = PowerShell.Create().AddCommand("Send-ApplicationControlEvents").Invoke();

				Assert.False((bool)output.Single().BaseObject);
				var pending = new AcsPendingEventsProvider().GetEventsToReport(Guid.NewGuid()).Single();
				Assert.Equal("/opt/blocked.exe", pending.FilePath);
				Assert.Equal("/opt/blocked.exe /x", pending.Arguments);
				Assert.Equal("AQI=", pending.FileHahes[HashAlgorithms.SHA1Id]);
				Assert.Equal(2, pending.FileHahes.Count);
				Assert.Equal("BQY=", pending.ParentFileHahes[HashAlgorithms.SHA256Id]);
				Assert.Empty(pending.SecondaryFileHahes);
			}
			finally
			{
				TestFiles.DeleteDatabase(location);
			}
		}

		[Fact]
		public void ClaimedBatchIsResentUntilClearedOrDeleted()
		{
			// A database under a folder that does not exist yet: the schema is created on first use.
			var db = new AcsEventDatabase(Path.Combine(_folder, "events.db"));
			Assert.True(db.AddEvent(Event("a.exe")));
			Assert.True(db.AddEvent(Event("b.exe")));
			Assert.False(db.AddEvent(new EventProperties { PolicyId = "not-a-guid" }));

			var first = Guid.NewGuid();
			Assert.Equal(2, db.GetEventsToReport(first).Count);
			Assert.True(db.AddEvent(Event("c.exe")));
			// Only pending events join a new claim; releasing a claim makes its events pending again.
			var second = Guid.NewGuid();
			Assert.Equal(new[] { "c.exe" }, db.GetEventsToReport(second).Select(e => e.FilePath));
			Assert.Equal(2, db.ClearEventsToReport(first));
			var third = Guid.NewGuid();
			Assert.Equal(new[] { "a.exe", "b.exe" }, db.GetEventsToReport(third).Select(e => e.FilePath));
			Assert.Equal(3, db.DeleteEventsToReport(second) + db.DeleteEventsToReport(third));
			Assert.Empty(db.GetEventsToReport(Guid.NewGuid()));
		}

		[Fact]
		public void AResourceLookedUpAgainReadsItsStoredType()
		{
			var type = Guid.NewGuid();
			var evt = new InventoryEvent();
			evt.AddResource("AQI=", type);

			Assert.Equal(type, evt.GetResource("AQI=").Resource.ResourceTypeId);
		}
	}
}
