namespace Elderen.Diagnostics
{
    /// <summary>
    /// Represents a class which wishes to log objects of <see cref="LogEntry"/> type.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes the <see cref="LogEntry"/>.
        /// </summary>
        /// <param name="logEntry">The entry to log.</param>
        /// <remarks>
        /// This defines a contract for implementations to write log entries, but has no implication on delivery guarantees, buffering or anything else.
        /// </remarks>
        void Write(LogEntry logEntry);
    }
}
