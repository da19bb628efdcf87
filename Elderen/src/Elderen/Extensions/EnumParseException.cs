using System;

namespace Elderen.Extensions
{
    /// <summary>
    /// Defines the custom exception thrown when cannot parse an enum
    /// </summary>
    public class EnumParseException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumParseException"/> class.
        /// </summary>
        public EnumParseException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumParseException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public EnumParseException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumParseException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public EnumParseException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
