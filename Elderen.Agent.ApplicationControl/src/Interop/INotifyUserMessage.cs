using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// Asks the configuration provider to show a message to the user owning the token handle.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface INotifyUserMessage
	{
		void NotifyUserMessage(long userHandle, uint sessionId, [MarshalAs(UnmanagedType.BStr)] string title, [MarshalAs(UnmanagedType.BStr)] string message, uint nIcon, uint nTimeout);
	}
}
