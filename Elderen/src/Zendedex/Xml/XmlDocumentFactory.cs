using System.Xml;

namespace Zendedex.Xml
{
    /// <summary>
    /// Creates documents that refuse external entities and DTDs (see NoEntityXmlResolver).
    /// </summary>
    public class XmlDocumentFactory : IXmlDocumentFactory
    {
        public XmlDocument Create()
        {
            return new XmlDocument { XmlResolver = new NoEntityXmlResolver() };
        }
    }
}
