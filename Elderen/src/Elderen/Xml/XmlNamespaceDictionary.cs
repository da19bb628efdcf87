/*
 * Tracks namespace declarations for an XmlWriter as prefix and URI pairs, where each
 * XmlQualifiedName holds the prefix in Name and the URI in Namespace. Register only indexes a pair
 * by URI and by prefix. Add also appends it to the list returned by Namespaces and
 * ToNamespaceArray. Pairs the writer already has in scope, found through LookupPrefix, are
 * registered but not listed, so the list holds only the pairs added here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Elderen.Xml
{
    public class XmlNamespaceDictionary
    {
        XmlWriter _writer;

        public IList<XmlQualifiedName> Namespaces => _lstNamespaces;

        public XmlQualifiedName[] ToNamespaceArray() => _lstNamespaces.ToArray();

        /// <summary>
        /// Maps a URI to every pair registered for it, in registration order; its Count is the
        /// number of distinct URIs and feeds the generated prefixes.
        /// </summary>
        readonly Dictionary<string, List<XmlQualifiedName>> _dctNamespaces = new Dictionary<string, List<XmlQualifiedName>>();
        /// <summary>
        /// Maps a prefix to its registered pairs; TryAdd uses it to spot an exact duplicate.
        /// </summary>
        readonly Dictionary<string, List<XmlQualifiedName>> _dctNamespacePrefixs = new Dictionary<string, List<XmlQualifiedName>>();
        readonly List<XmlQualifiedName> _lstNamespaces = new List<XmlQualifiedName>();

        public XmlNamespaceDictionary(XmlWriter writer)
        {
            _writer = writer;
        }

        protected void Add(XmlQualifiedName QualName)
        {
            Register(QualName);
            _lstNamespaces.Add(QualName);
        }

        protected void Register(XmlQualifiedName QualName)
        {
            if (!_dctNamespaces.ContainsKey(QualName.Namespace))
            {
                _dctNamespaces.Add(QualName.Namespace, new List<XmlQualifiedName>());
            }
            _dctNamespaces[QualName.Namespace].Add(QualName);

            if (!_dctNamespacePrefixs.ContainsKey(QualName.Name))
            {
                _dctNamespacePrefixs.Add(QualName.Name, new List<XmlQualifiedName>());
            }
            _dctNamespacePrefixs[QualName.Name].Add(QualName);
        }

        public bool TryAdd(string prefix, string NamespaceUri, out XmlQualifiedName QualifiedName)
        {
            // A prefix already in scope on the writer is registered, but the method still goes on
            // with the given prefix, and the out value is replaced below.
            var prefixInUse = _writer.LookupPrefix(NamespaceUri);
            if (prefixInUse != null)
            {
                QualifiedName = new XmlQualifiedName(prefixInUse, NamespaceUri);
                Register(QualifiedName);
            }
            QualifiedName = new XmlQualifiedName(prefix, NamespaceUri);

            // Returns false only when this exact prefix and URI pair was added or registered
            // before; the same URI under a new prefix is still added.
            if (_dctNamespacePrefixs.ContainsKey(prefix))
            {
                if (_dctNamespacePrefixs[prefix].Contains(QualifiedName))
                {
                    return false;
                }
            }

            Add(QualifiedName);
            return true;
        }

        public bool TryAddIfNotExists(string prefix, string NamespaceUri, out XmlQualifiedName QualifiedName)
        {
            // A URI that is already known returns its first registered pair, so an earlier prefix
            // wins over the requested one.
            if (_dctNamespaces.ContainsKey(NamespaceUri))
            {
                QualifiedName = _dctNamespaces[NamespaceUri].First();
                return false;
            }

            var prefixInUse = _writer.LookupPrefix(NamespaceUri);
            if (prefixInUse != null)
            {
                QualifiedName = new XmlQualifiedName(prefixInUse, NamespaceUri);
                Register(QualifiedName);
                return false;
            }

            QualifiedName = new XmlQualifiedName(prefix, NamespaceUri);
            Add(QualifiedName);
            return true;
        }

        public bool TryAddIfNotExists(string NamespaceUri, out XmlQualifiedName QualifiedName)
        {
            string prefix;
            if (NamespaceUri.Length == 0)
            {
                prefix = string.Empty;
            }
            else
            {
                // The generated prefix counts the distinct known URIs: with two URIs already
                // indexed it is d0p2. An empty URI maps to the empty prefix, and a null URI throws
                // at the Length check.
                prefix = string.Format("d0p{0}", _dctNamespaces.Count.ToString(NumberFormatInfo.InvariantInfo));
            }
            return TryAddIfNotExists(prefix, NamespaceUri, out QualifiedName);
        }

        public bool TryAddIfNotExists(string NamespaceUri, int RecurcursionLevel, out XmlQualifiedName QualifiedName)
        {
            string prefix;
            if (NamespaceUri.Length == 0)
            {
                prefix = string.Empty;
            }
            else
            {
                // Same scheme with the level in the name: level 3 and two known URIs give d3p2.
                prefix = string.Format("d{0}p{1}", RecurcursionLevel, _dctNamespaces.Count.ToString(NumberFormatInfo.InvariantInfo));
            }
            return TryAddIfNotExists(prefix, NamespaceUri, out QualifiedName);
        }
    }
}
