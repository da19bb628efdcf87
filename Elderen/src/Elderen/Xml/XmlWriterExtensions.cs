/*
 * Extension methods that start an element and return an ElementWriter, so using
 * (writer.WriteStartElement2("a")) { ... } writes the end tag when the block exits. The overloads
 * mirror the local name, namespace and prefix forms of XmlWriter.WriteStartElement.
 */
namespace Elderen.Xml
{
    public static class XmlWriterExtensions
    {
        public static ElementWriter WriteStartElement2(this System.Xml.XmlWriter writer, string localName)
        {
            return new ElementWriter(writer, localName);
        }

        public static ElementWriter WriteStartElement2(this System.Xml.XmlWriter writer, string localName, string ns)
        {
            return new ElementWriter(writer, localName, ns);
        }

        public static ElementWriter WriteStartElement2(this System.Xml.XmlWriter writer, string prefix, string localName, string ns)
        {
            return new ElementWriter(writer, prefix, localName, ns);
        }
    }
}
