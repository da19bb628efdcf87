namespace Elderen.Serialization
{
    /// <summary>
    /// Represents a singleton like model for resolving types from embedded type information provided by the Xml namespace provider.
    /// </summary>
    /// <remarks>
    /// One could apply a Observer, or be a Singleton, we choose static events for the sake of allow extension to our singleton resolution.
    /// </remarks>
    public delegate bool XmlResolveEventHandler(XmlTypeResolveEventArgs args);
}
