namespace System.ComponentModel
{
    /// <summary>
    ///     Provides the interface for data error reporting.
    /// </summary>
    public interface IDataErrorInfo
    {
        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">The name of the property whose error message to get.</param>
        /// <returns>The error message for the property. The default is an empty string ("").</returns>
        string this[string columnName] { get; }

        /// <summary>
        /// Gets a message that describes any validation errors for this object.
        /// </summary>
        /// <returns>The validation error on the object. The default is an empty string ("").</returns>
        string Error { get; }
    }
}
