/*
 * Copies a sequence of MetadataValue items into a dictionary or Hashtable keyed by name. Every
 * conversion throws on duplicate keys.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Elderen.Parameters
{
    public static class MetadataValueExtensions
    {
        public static Dictionary<string, string> ToStringDictionary(this IEnumerable<MetadataValue> _this)
        {
            // A null Value becomes a null string instead of throwing.
            return _this.ToDictionary(pv => pv.Name.ToString(), pv => pv.Value?.ToString());
        }


        public static Dictionary<string, string> ToLocalNameStringDictionary(this IEnumerable<MetadataValue> _this)
        {
            // Names that share a local name but have different namespaces collide here and throw.
            return _this.ToDictionary(pv => pv.Name.LocalName, pv => pv.Value?.ToString());
        }

        public static Dictionary<XName, string> ToXNameDictionary(this IEnumerable<MetadataValue> _this)
        {
            return _this.ToDictionary(pv => pv.Name, pv => pv.Value?.ToString());
        }

        /// <summary>
        /// Unlike the dictionary methods, this keeps the raw values instead of turning them into
        /// strings.
        /// </summary>
        public static Hashtable ToHashtable(this IEnumerable<MetadataValue> _this)
        {
            Hashtable hash = new Hashtable();
            foreach (MetadataValue pv in _this)
                hash.Add(pv.Name, pv.Value);
            return hash;
        }
    }
}
