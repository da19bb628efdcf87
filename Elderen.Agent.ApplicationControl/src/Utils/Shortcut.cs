/*
 * Each call creates a fresh ShellLink COM object, uses it through IShellLinkW and IPersistFile,
 * and releases it in finally, so the native object is freed even when Save or Load throws.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace Elderen.Agent.ApplicationControl.Utils
{
	/// <summary>
	/// Creates and reads shell shortcut (.lnk) files through the shell's ShellLink object.
	/// </summary>
	public static class Shortcut
	{
		private const int MaxPath = 260;

		public static void CreateShortcutToFile(string targetFile, string shortcutFile, string description)
		{
			var link = (IShellLinkW)new ShellLink();
			try
			{
				link.SetPath(targetFile);
				link.SetWorkingDirectory(Path.GetDirectoryName(targetFile));
				link.SetDescription(description);
				((IPersistFile)link).Save(shortcutFile, true);
			}
			finally
			{
				Marshal.ReleaseComObject(link);
			}
		}

		public static string GetTargetPathOfShortcut(string shortcutFile)
		{
			var link = (IShellLinkW)new ShellLink();
			try
			{
				// STGM_READ
				((IPersistFile)link).Load(shortcutFile, 0);
				// GetPath receives this buffer's capacity as its limit, so it writes at most
				// MaxPath characters.
				var target = new StringBuilder(MaxPath);
				link.GetPath(target, target.Capacity, System.IntPtr.Zero, 0);
				return target.ToString();
			}
			finally
			{
				Marshal.ReleaseComObject(link);
			}
		}
	}
}
