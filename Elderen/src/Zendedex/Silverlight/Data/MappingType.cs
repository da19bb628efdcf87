namespace Zendedex.Silverlight.Data
{
    /// <summary>
    /// An enumeration of the MappingType types available in the <see cref="DataColumn"/> class.
    /// </summary>
    public enum MappingType
    {
        /// <summary>
        /// The default mapping. The <see cref="DataColumn"/> is represented as an 'element' in the xml element.
        /// </summary>
        Element = 1,
        /// <summary>
        /// The <see cref="DataColumn"/> is represented as an 'attribute' of the xml element.
        /// </summary>
        Attribute = 2,
        /// <summary>
        /// The <see cref="DataColumn"/> is represented as text in the xml element.
        /// </summary>
        SimpleContent = 3,
        /// <summary>
        /// The <see cref="DataColumn"/> is represented as an 'element' in the xml element, but the element is not serialized when writing to XML.
        /// </summary>
        Hidden = 4
    }
}
