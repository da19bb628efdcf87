using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Utils
{
	/// <summary>
	/// The shell's ShellLink coclass.
	/// </summary>
	[ComImport]
	[Guid("00021401-0000-0000-C000-000000000046")]
	internal class ShellLink
	{
	}
}
