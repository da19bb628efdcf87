namespace Elderen.Extensions
{
    using System.Xml;

    public static class XmlWriterExtensions
    {
        /// <summary>
        /// Declares prefix for the namespace; with onlyIfNotInScope, nothing is written when the
        /// prefix already maps to that namespace here.
        /// </summary>
        public static void WriteXmlnsAttribute(this XmlWriter writer, string prefix, string namespaceUri, bool onlyIfNotInScope)
        {
            if (onlyIfNotInScope && writer.LookupPrefix(namespaceUri) == prefix)
                return;
            writer.WriteAttributeString("xmlns", prefix, "http://www.w3.org/2000/xmlns/", namespaceUri);
        }
    }
}
