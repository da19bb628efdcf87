// Stand-in for the Windows API Code Pack Shell's KnownFolderHelper (not the real thing): there is no
// Windows shell here, so every known folder, such as the Applications folder, is empty.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.WindowsAPICodePack.Shell
{
	public static class KnownFolderHelper
	{
		public static IKnownFolder FromKnownFolderId(Guid knownFolderId) => new EmptyKnownFolder();

		private sealed class EmptyKnownFolder : IKnownFolder
		{
			public IEnumerator<ShellObject> GetEnumerator() => Enumerable.Empty<ShellObject>().GetEnumerator();

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

			public void Dispose()
			{
			}
		}
	}
}
