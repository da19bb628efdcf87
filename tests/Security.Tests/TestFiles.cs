using System.IO;

namespace Security.Tests
{
	/// <summary>Deletes a database file a test made, with its journal and moved-aside copies.</summary>
	internal static class TestFiles
	{
		public static void DeleteDatabase(string path)
		{
			var folder = Path.GetDirectoryName(path);
			if (!Directory.Exists(folder))
			{
				return;
			}
			foreach (var file in Directory.GetFiles(folder, Path.GetFileName(path) + "*"))
			{
				File.Delete(file);
			}
		}
	}
}
