// Stand-in for the Windows API Code Pack Shell's ShellObject (not the real thing): an item of the
// Windows shell namespace; only the members SyraTec's AppStore.cs reads.

namespace Microsoft.WindowsAPICodePack.Shell
{
	public abstract class ShellObject
	{
		public abstract string ParsingName { get; }

		public abstract string Name { get; }

		public abstract ShellProperties Properties { get; }

		public abstract ShellThumbnail Thumbnail { get; }
	}
}
