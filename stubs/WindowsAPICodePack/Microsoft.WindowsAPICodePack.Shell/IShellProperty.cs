// Stand-in for the Windows API Code Pack Shell's IShellProperty (not the real thing): one property
// of a shell item, such as System.AppUserModel.PackageInstallPath.

namespace Microsoft.WindowsAPICodePack.Shell
{
	public interface IShellProperty
	{
		string CanonicalName { get; }

		object ValueAsObject { get; }
	}
}
