/*
 * Keeps a local SQLite cache of process metering rows and their file hashes, and hands them out in
 * batches for reporting. GetEventsToReport claims unclaimed rows with a caller-chosen guid and
 * reads that batch back. The caller then either removes the batch with DeleteEventsToReport or
 * releases it with ClearEventsToReport so that a later call can claim it again. Each public method
 * opens its own connection through GetConnection, which builds the schema the first time the file
 * cannot be opened. The file also configures assembly resolution from registry subkeys, which are
 * read once when the resolver type is first initialized.
 */
namespace Elderen.Agent.ApplicationControl {
	using System;
	using Elderen.Agent.ApplicationControl.Models;
	using System.Data.SQLite;
	using System.Data;
	using System.IO;
	using Elderen.Diagnostics;
	using Elderen.Agent.SQLite;
	using System.Collections.Generic;


	public class AcsProcessDatabase {
		private string _connection;
		private string _fileLocation;

		public AcsProcessDatabase(string fileLocation) {
			_fileLocation = fileLocation;
			// BinaryGUID=False makes Guid values travel as text rather than blobs, in line with
			// the char(38) columns that CheckSchema creates.
			_connection = $"Data Source={fileLocation};BinaryGUID=False;";
		}

		private SQLiteConnection GetConnection() {
			try {
				return 
					new SQLiteConnection(
						$"{_connection};FailIfMissing=True;")
					.OpenAndReturn();
					
					
			} catch (SQLiteException ex) {
				switch (ex.ErrorCode) {
					case 14:// @"unable to open database file";
						// With FailIfMissing set, a missing file also lands here. CheckSchema
						// creates the folder, file and tables, and the open is retried once, so a
						// second failure propagates from this call.
						CheckSchema();

						return
							new SQLiteConnection(
								$"{_connection};FailIfMissing=True;")
							.OpenAndReturn();
					case 26:// @"file is encrypted or is not a database";
						break;
					default:
						break;
				}

				// Any other error, including a file that is not a database, is rethrown unchanged.
				throw;
			}
		}

		public int ClearEventsToReport(Guid guidEvent) {
			using(var con=GetConnection()) {
				var clear = con.CreateCommand();
				// Returns a claimed batch to the unclaimed state, so the next GetEventsToReport
				// call picks those rows up again. The result is the number of rows released.
				clear.CommandText = "UPDATE ProcessReporting SET ReportingGuid = NULL WHERE ReportingGuid = @p1";
				clear.CommandType = CommandType.Text;
				clear.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
				return clear.ExecuteNonQuery();
			}
		}

		public int DeleteEventsToReport(Guid guidEvent) {
			using (var con = GetConnection()) {
				var del = con.CreateCommand();
				del.CommandText = "DELETE FROM ProcessReporting WHERE ReportingGuid = @p1";
				del.CommandType = CommandType.Text;

				del.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
				var result = del.ExecuteNonQuery();

				var del2 = con.CreateCommand();
				// Removes hash rows whose process no longer appears in any reporting row. The
				// returned count covers only the deleted reporting rows.
				del2.CommandText = "DELETE FROM ProcessHash Where ProcessGuid NOT IN (Select ProcessGuid FROM ProcessReporting)";
				del2.CommandType = CommandType.Text;
				del2.ExecuteNonQuery();

				return result;
			}
		}

		public IList<ACProcessMeteringInternal> GetEventsToReport(Guid guidEvent) {
			List<ACProcessMeteringInternal> results=new List<ACProcessMeteringInternal>();
			using (var con = GetConnection()) {
				var update = con.CreateCommand();
				// Claims every unclaimed row that has a CreateTime. Rows that already carry
				// another guid are left alone, and calling again with the same guid also picks up
				// rows added since the last call.
				update.CommandText = "UPDATE ProcessReporting SET ReportingGuid = @p1 WHERE CreateTime IS NOT NULL AND ReportingGuid IS NULL";
				update.CommandType = CommandType.Text;
				update.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
				update.ExecuteNonQuery();

				var read = con.CreateCommand();
				read.CommandText = "SELECT * FROM ProcessReporting WHERE ReportingGuid = @p1";
				read.CommandType = CommandType.Text;
				read.Parameters.Add(new SQLiteParameter("@p1", guidEvent));
				
				using(var reader=read.ExecuteReader()) {
					while(reader.Read()) {
						// Ordinals follow the column order of ProcessReporting: 0 ProcessGuid, 1
						// Server (not read), 2 PolicyGuid, 3 to 6 the times, and 7 UserSid.
						var processGuid = reader.GetGuid(0);
						var policyGuid = reader.GetGuid(2);

						// GetHashes throws when a process has no hash rows, which aborts the whole
						// call. The rows already claimed keep the guid, so ClearEventsToReport or
						// DeleteEventsToReport can still reach them.
						var hashes = GetHashes(con, processGuid);

						results.Add(
							new ACProcessMeteringInternal {
								ProcessId = processGuid,
								FileHahes=hashes,
								PolicyId=policyGuid,
								CreateTime=reader.GetInt64(3),
								ExitTime=reader.GetInt64(4),
								KernelTime=reader.GetInt64(5),
								UserTime=reader.GetInt64(6),
								UserSid=reader.GetString(7)
							}
						);
					}
				}
				
			}

			return results;
		}


		private void CheckSchema() {
			try {
				// Errors here are logged and swallowed, so GetConnection goes on to its retry and
				// any remaining failure surfaces there.
				var dir = Path.GetDirectoryName(_fileLocation);
				if (!Directory.Exists(dir)) {
					Directory.CreateDirectory(dir);
				}


				using (var con = new SQLiteConnection($"{_connection};Create=True")) {
					con.Open();
					// Every statement uses IF NOT EXISTS, so running this against an existing file
					// changes nothing.
					con.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS CurrentProcesses ( ProcessId int PRIMARY KEY NOT NULL UNIQUE ON CONFLICT REPLACE, ProcessGuid char(38) NOT NULL UNIQUE, CreateTime bigint, ExitTime bigint, KernelTime bigint, UserTime bigint, UserSid nvarchar(256), LastUpdated timestamp);");
					con.ExecuteNonQuery(@"CREATE UNIQUE INDEX IF NOT EXISTS IDX_CurrentProcesses_ProcessId ON CurrentProcesses (ProcessId);");


					con.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS ProcessReporting ( ProcessGuid char(38) NOT NULL, Server nvarchar(256) NOT NULL, PolicyGuid char(38) NOT NULL, CreateTime bigint, ExitTime bigint, KernelTime bigint, UserTime bigint, UserSid nvarchar(256), ReportingGuid char(38) );");
					con.ExecuteNonQuery(@"CREATE UNIQUE INDEX IF NOT EXISTS IDX_ProcessReporting_ProcessGuid_ServerPolicy ON ProcessReporting (ProcessGuid, Server, PolicyGuid);");
					con.ExecuteNonQuery(@"CREATE INDEX IF NOT EXISTS IDX_ProcessReporting_ReportingGuid ON ProcessReporting (ProcessGuid, Server, PolicyGuid);");

					con.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS ProcessHash ( ProcessGuid char(38) NOT NULL, AlgorithmId char(38) NOT NULL, HashBase64 char(64), primary key (ProcessGuid, AlgorithmId));");

				}

			} catch (SQLiteException ex) {
				Logger.Error("AcsProcessDatabase::CheckSchema SQLITE Error {0} ({1})", ex.ErrorCode, ex.Message);
			} catch (Exception ex) {
				Logger.Exception(ex, $"AcsProcessDatabase::CheckSchema. Caught unexpected exception");
			}
		}

		private Dictionary<Guid, string> GetHashes(SQLiteConnection con,Guid processGuid) {
			var hashes = new Dictionary<Guid, string>();
			var cmd = con.CreateCommand();
			cmd.CommandText = "SELECT AlgorithmId, HashBase64 FROM ProcessHash WHERE ProcessGuid like @p1";
			cmd.CommandType = CommandType.Text;
			// The guid is matched as text in its braced form, which is 38 characters long, the
			// same width as the char(38) columns.
			cmd.Parameters.Add(new SQLiteParameter("@p1", processGuid.ToString("B")));

			using (var reader = cmd.ExecuteReader()) {
				while (reader.Read()) {
					hashes.Add(reader.GetGuid(0), reader.GetString(1));
				}
			}

			// An empty result is treated as an error rather than returned.
			if (hashes.Count == 0) {
				throw new Exception($"No hashes found for process {processGuid}");
			}

			return hashes;
		}

		#region Static Helpers
		private static string GetDatabaseLocation() {
			return Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				@"Elderen\Agent\ProcessCache11.db");
		}

		/// <summary>
		/// Each call builds a new instance. An instance holds only the path and the connection
		/// string, so several instances can point at the same file.
		/// </summary>
		public static AcsProcessDatabase GetDatabase() {
			return new AcsProcessDatabase(GetDatabaseLocation());
		}
		#endregion 
	}

	/// <summary>
	/// Resolves assemblies for the ACService.
	/// </summary>
	public class AcsAgentAssemblyResolver: Elderen.Reflection.AssemblyResolver {

		protected AcsAgentAssemblyResolver():
			base(LoadResolverPaths(),true,true)				
		{
		}

		#region Static Class Members
		private static readonly string __ResolverKey = @"SOFTWARE\Elderen\Agent\Resolver";


		protected internal static Microsoft.Win32.RegistryKey ResolverRegistry {
			get {
				// Opened read-only from HKLM; this returns null when the key is absent.
				return Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
					__ResolverKey, false
				);
			}
		}



		/// <summary>
		/// Current static assembly resolver configured for the Elderen Security services.
		/// </summary>
		public static AcsAgentAssemblyResolver Current { get { return _resolver; } }

		public static ICollection<Elderen.Reflection.AssemblyResolverPath> LoadResolverPaths() {
			var results = new List<Elderen.Reflection.AssemblyResolverPath>();
			try {

				var resolver = ResolverRegistry;
				// When the key is missing, resolver is null, and the resulting exception is caught
				// by the outer handler, which leaves an empty list.
				foreach(var key in resolver.GetSubKeyNames()) {
					try {
						// A subkey that fails to open or holds an invalid Match pattern is skipped
						// by the inner catch without affecting the other subkeys.
						var subkey = resolver.OpenSubKey(key, false);


						var path = subkey.GetValue("Path", string.Empty) as string;
						// An empty pattern, which is the default, builds a Regex that matches any
						// input.
						var match = subkey.GetValue("Match", string.Empty) as string;
						// GetValue returns the stored object, so only a DWORD value converts to
						// int?. A string value gives null, and the code then falls back to 50.
						var pri = subkey.GetValue("Priority", 50) as int?;
						results.Add(
							new Elderen.Reflection.AssemblyResolverPath {
								Name = key,
								Path = path,
								Match = new System.Text.RegularExpressions.Regex(match),
								Priority = pri.HasValue ? pri.Value : 50
							}
						);
					} catch (Exception) {

					}
				}

			} catch (Exception) { }

			return results;
		}

		/// <summary>
		/// Built during static initialization, so LoadResolverPaths runs once when the type is
		/// first used, and Current returns this same instance afterwards.
		/// </summary>
		private static AcsAgentAssemblyResolver _resolver = new AcsAgentAssemblyResolver();
		#endregion
	}

}
