using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Notify
{
	/// <summary>
	/// Balloon message shown in the user's session by the user-message COM server.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IDisplayBalloon
	{
		void DisplayMessage([MarshalAs(UnmanagedType.BStr)] string title, [MarshalAs(UnmanagedType.BStr)] string message, int icon);
	}
}
