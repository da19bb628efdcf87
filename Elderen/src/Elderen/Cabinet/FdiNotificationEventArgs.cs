namespace Elderen.Cabinet
{
	using System;

	/// <summary>Struct passed when a notification event is fired. Contains all the notification event's data.</summary>
	public class FdiNotificationEventArgs : EventArgs
	{
		private FdiNotification fdin;
		private IntPtr result;

		public FdiNotificationEventArgs(FdiNotification f)
		{
			fdin = f;
			result = IntPtr.Zero;
		}

		public FdiNotification args
		{
			get	{ return fdin; }
		}

		/// <summary>
		/// Starts at zero, so a handler that never sets it answers IntPtr.Zero.
		/// </summary>
		public IntPtr Result
		{
			get { return result; }
			set { result = value; }
		}
	}
}
