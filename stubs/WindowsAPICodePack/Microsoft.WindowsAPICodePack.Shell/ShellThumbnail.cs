// Stand-in for the Windows API Code Pack Shell's ShellThumbnail (not the real thing): the images the
// shell shows for an item.

using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Shell
{
	public abstract class ShellThumbnail
	{
		public abstract Icon SmallIcon { get; }
	}
}
