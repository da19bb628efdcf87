using System;
using System.Runtime.Serialization;

namespace Zendedex.Resolution
{
    /// <summary>
    /// Represents an exception thrown when resolution failed.
    /// </summary>
    [Serializable()]
    public class ResolutionFailedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionFailedException"/>.
        /// </summary>
        public ResolutionFailedException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionFailedException"/> with a specified error message.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        public ResolutionFailedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionFailedException"/> with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the <paramref name="inner"/> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public ResolutionFailedException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionFailedException"/> with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected ResolutionFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
