namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Handles an FDICopy step; the handler sets the event's Result.
	/// </summary>
	public delegate void FdiNotificationEventHandler(object sender, FdiNotificationEventArgs e);
}
