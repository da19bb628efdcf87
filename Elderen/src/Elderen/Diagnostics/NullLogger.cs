namespace Elderen.Diagnostics
{
	/// <summary>
	/// An implementation of ILogger that throws away all log entries.
	/// </summary>
	public class NullLogger : ILogger
	{
		/// <summary>
		/// Creates a new NullLogger instance.
		/// </summary>
		public NullLogger()
		{
		}
		#region ILogger Implementation
		/// <summary>
		/// Writes a LogEntry to the log.  This implementation just discards it.
		/// </summary>
		public virtual void Write(LogEntry logEntry)
		{
			// Reading FormattedMessage still runs whatever work that property does. It throws if
			// logEntry is null. The result is dropped and nothing is stored.
			_ = logEntry.FormattedMessage;
		}

		#endregion
	}
}
