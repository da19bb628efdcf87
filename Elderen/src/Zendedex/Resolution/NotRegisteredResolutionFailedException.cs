using System;
using System.Runtime.Serialization;

namespace Zendedex.Resolution
{
    /// <summary>
    /// Represents an exception thrown when resolution failed due to a not registered type or name.
    /// </summary>
    [Serializable()]
    public class NotRegisteredResolutionFailedException : ResolutionFailedException
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="NotRegisteredResolutionFailedException"/>.
        /// </summary>
        public NotRegisteredResolutionFailedException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotRegisteredResolutionFailedException"/> with a specified error message.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        public NotRegisteredResolutionFailedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotRegisteredResolutionFailedException"/> with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the <paramref name="inner"/> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public NotRegisteredResolutionFailedException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotRegisteredResolutionFailedException"/> with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected NotRegisteredResolutionFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
