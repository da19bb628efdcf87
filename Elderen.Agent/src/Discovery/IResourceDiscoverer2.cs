namespace Elderen.Agent.Discovery
{
    /// <summary>
    /// A native resource discoverer, created as a COM class from the CLSID the server names
    /// (AgentResourceDiscoveryId).
    /// </summary>
    public interface IResourceDiscoverer2
    {
        /// <summary>
        /// Takes a &lt;resourceDiscoverer&gt; document listing the resources to discover and returns
        /// the discovery event XML, or an empty string when nothing was found.
        /// </summary>
        string BuildDiscoveryXml(string discoveryXml);
    }
}
