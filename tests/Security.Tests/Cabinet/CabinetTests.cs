using System;
using System.IO;
using System.Text;
using Elderen.Cabinet;
using Xunit;

namespace Security.Tests.Cabinet
{
	/// <summary>Cabinet packing and extraction through CabSdk (the cabinet.dll stand-in here).</summary>
	public class CabinetTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "cabtest-" + Guid.NewGuid().ToString("N"));

		public CabinetTests()
		{
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		private string WriteFile(string name, byte[] data)
		{
			var path = Path.Combine(_folder, "in", name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, data);
			return path;
		}

		/// <summary>
		/// Two files, one over several 32 KB MSZIP blocks, go into one cabinet that is smaller than they are,
		/// and come out whole: all of them, then one by name (in other case), leaving the other behind.
		/// </summary>
		[Fact]
		public void PackedFilesExtractAllAndByName()
		{
			var random = new Random(33);
			var text = new StringBuilder();
			while (text.Length < 150000)
			{
				text.AppendFormat("{0:D6} event {1} from host-{2}\r\n", text.Length, random.Next(1000), random.Next(40));
			}
			var big = Encoding.ASCII.GetBytes(text.ToString());
			var small = Encoding.ASCII.GetBytes("policy=enabled\r\n");
			var bigPath = WriteFile("events.log", big);
			var smallPath = WriteFile("settings.ini", small);
			var cabPath = Path.Combine(_folder, "out.cab");

			using (var compressor = new CabCompressor(cabPath))
			{
				compressor.Pack(smallPath);
				compressor.Pack(bigPath);
			}
			Assert.True(new FileInfo(cabPath).Length < big.Length / 2);

			using (var decompressor = new CabDecompressor(cabPath))
			{
				var all = Path.Combine(_folder, "all");
				decompressor.ExtractAll(all);
				Assert.Equal(small, File.ReadAllBytes(Path.Combine(all, "settings.ini")));
				Assert.Equal(big, File.ReadAllBytes(Path.Combine(all, "events.log")));

				var one = Path.Combine(_folder, "one");
				decompressor.ExtractFile(one, "EVENTS.LOG");
				Assert.Equal(big, File.ReadAllBytes(Path.Combine(one, "events.log")));
				Assert.False(File.Exists(Path.Combine(one, "settings.ini")));
			}
		}

		/// <summary>
		/// Files stored under ASCII names (__unicode_file_N.ufn) come out under the names the cabinet's
		/// rename list gives them; a file with its own name comes out as it is.
		/// </summary>
		[Fact]
		public void RenamedFilesExtractUnderTheirListedNames()
		{
			var cabPath = Path.Combine(_folder, "names.cab");
			using (var compressor = new CabCompressor(cabPath))
			{
				compressor.Pack(WriteFile(CabSdk.UnicodeFilenameList, Encoding.Unicode.GetBytes("Grüße.txt\nпривет.txt\n")));
				compressor.Pack(WriteFile(CabSdk.UnicodeRenamedFiles + "0" + CabSdk.UnicodeFilenameExt, Encoding.ASCII.GetBytes("first")));
				compressor.Pack(WriteFile(CabSdk.UnicodeRenamedFiles + "1" + CabSdk.UnicodeFilenameExt, Encoding.ASCII.GetBytes("second")));
				compressor.Pack(WriteFile("plain.txt", Encoding.ASCII.GetBytes("plain")));
			}

			using (var decompressor = new CabDecompressor(cabPath))
			{
				var all = Path.Combine(_folder, "all");
				decompressor.ExtractAll(all);
				Assert.Equal("first", File.ReadAllText(Path.Combine(all, "Grüße.txt")));
				Assert.Equal("second", File.ReadAllText(Path.Combine(all, "привет.txt")));
				Assert.Equal("plain", File.ReadAllText(Path.Combine(all, "plain.txt")));
			}
		}

		[Fact]
		public void FileThatIsNotACabinetIsRefused()
		{
			var path = WriteFile("notes.cab", Encoding.ASCII.GetBytes("MSCE this is plain text, not a cabinet file\r\n"));

			Assert.Throws<InvalidDataException>(() => new CabDecompressor(path));
		}
	}
}
