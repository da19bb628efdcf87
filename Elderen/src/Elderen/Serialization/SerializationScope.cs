namespace Elderen.Serialization
{
    /// <summary>
    /// Indicates the reason behind the serialization operation. This can be used to determine how to disclose object properties.
    /// </summary>
    public enum SerializationScope
    {
        /// <summary>
        /// Or Unset - the reason for serialization was not specified.
        /// </summary>
        None,

        /// <summary>Storage has been retrieved from a storage location, such as a file or a database. Usually sensitive data stored by the developer, such as 3DES Keys. to support this, need to have a separate resolver for storage to allow circular references.</summary>
        FromStorage,

        /// <summary>
        /// Storage will be written to a durable location, such as a file or a database. Usually sensitive data stored by the developer, such as 3DES Keys. to support this, need to have a separate resolver for storage to allow circular references.
        /// </summary>
        ToStorage,

        /// <summary>
        /// Wire indicates that the object is being moved to another process for further analysis. In this case we may internally give location information to determine specific parameters for disclosure.
        /// </summary>
        Wire,

        /// <summary>
        /// Export indicates that the object is being exported to a portable (human readable) object, and should be serialized to only include portable or machine independent properties. This is the default.
        /// </summary>
        Export
    }
}
