using System;

namespace System.Data
{
    /// <summary>
    /// The exception that is thrown when errors are generated using ADO.NET components.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="DataException"/> exception is the base class for the
    /// <see cref="NoNullAllowedException"/>.</para>
    /// </remarks>

    [Serializable]
    public class DataException : System.Exception
    {

        public DataException()
            : base()
        {
        }

        public DataException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so the original failure stays reachable.
        /// </summary>
        public DataException(string message, Exception inner)
            : base(message, inner)
        {
        }



    }
}
