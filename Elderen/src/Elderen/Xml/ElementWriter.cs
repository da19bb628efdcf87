/*
 * Pairs an XML start element with its end element. Each constructor writes the start tag and
 * Dispose writes the end tag, so a using block closes the element. WriteEndElement closes the
 * innermost open element, so nested writers must be disposed in reverse order, and disposing twice
 * writes two end tags.
 */
using System;
using System.Xml;

namespace Elderen.Xml
{
#pragma warning disable CA1063 // Implement IDisposable Correctly
    public sealed class ElementWriter : IDisposable
#pragma warning restore CA1063 // Implement IDisposable Correctly
    {
        private readonly XmlWriter _writer;

        public ElementWriter(XmlWriter wr, string localName)
        {
            _writer = wr;
            _writer.WriteStartElement(localName);
        }

        public ElementWriter(XmlWriter wr, string localName, string ns)
        {
            _writer = wr;
            _writer.WriteStartElement(localName, ns);
        }

        public ElementWriter(XmlWriter wr, string prefix, string localName, string ns)
        {
            _writer = wr;
            _writer.WriteStartElement(prefix, localName, ns);
        }
        public void Dispose()
        {
            _writer.WriteEndElement();
        }
    }
}
