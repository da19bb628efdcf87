// Stand-in for the Windows API Code Pack Shell's ShellProperties (not the real thing): the property
// store of a shell item.

using System.Collections.ObjectModel;

namespace Microsoft.WindowsAPICodePack.Shell
{
	public abstract class ShellProperties
	{
		public abstract ReadOnlyCollection<IShellProperty> DefaultPropertyCollection { get; }
	}
}
