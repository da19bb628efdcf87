using System.Runtime.InteropServices;

namespace Zendedex.Exceptions
{
    /// <summary>
    /// Represents an SR exception interface
    /// </summary>
    public interface ISenderReceiverException : System.Runtime.InteropServices._Exception
    {
        /// <summary>
        /// Gets the <see cref="ExceptionBlameType"/> attributed to the exception
        /// </summary>
        ExceptionBlameType BlameType { get; }
    }
}
