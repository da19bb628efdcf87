namespace Elderen.Bits
{
	/// <summary>
	/// Raised when BITS notifies that a job is in the error state; BitsJob.Error describes it.
	/// </summary>
	public class ErrorNotificationEventArgs : BitsNotificationEventArgs
	{
	}
}
