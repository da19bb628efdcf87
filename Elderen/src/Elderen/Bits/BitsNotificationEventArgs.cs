using System;

namespace Elderen.Bits
{
	/// <summary>
	/// Raised when BITS notifies that a job changed (IBackgroundCopyCallback).
	/// </summary>
	public class BitsNotificationEventArgs : EventArgs
	{
	}
}
