namespace Zendedex.Exceptions
{
    /// <summary>
    /// Describes the fault location of exception thrown
    /// </summary>
    public enum ExceptionBlameType
    {
        /// <summary>
        /// Unspecified, default
        /// </summary>
        Unspecified,

        /// <summary>
        /// Sender (Client)
        /// </summary>
        Sender,

        /// <summary>
        /// Receiver (Server)
        /// </summary>
        Receiver
    }
}
