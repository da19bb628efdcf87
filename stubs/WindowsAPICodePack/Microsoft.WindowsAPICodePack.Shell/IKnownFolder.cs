// Stand-in for the Windows API Code Pack Shell's IKnownFolder (not the real thing): a shell known
// folder, enumerated as its items.

using System;
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Shell
{
	public interface IKnownFolder : IEnumerable<ShellObject>, IDisposable
	{
	}
}
