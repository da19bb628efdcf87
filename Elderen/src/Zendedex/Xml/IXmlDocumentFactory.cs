/*
 * Contract for a factory whose Create returns an XmlDocument.
 */
using System.Xml;

namespace Zendedex.Xml
{
    public interface IXmlDocumentFactory
    {
        XmlDocument Create();
    }
}
