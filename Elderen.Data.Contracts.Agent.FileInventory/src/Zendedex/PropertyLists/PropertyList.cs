using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Zendedex.PropertyLists
{
    /// <summary>
    /// An XML property list (such as an app's Info.plist) whose root is a dict, as its keys and
    /// values: string, long (integer), double (real), bool, DateTime (date, UTC), byte[] (data),
    /// List&lt;object&gt; (array) and Dictionary&lt;string, object&gt; (dict).
    /// </summary>
    public class PropertyList : Dictionary<string, object>
    {
        /// <summary>
        /// Parses the XML form of a property list. Throws FormatException when the root value is
        /// not a dict or a value element is unknown, and XmlException when the text is not XML;
        /// the DOCTYPE the files carry is skipped, never resolved.
        /// </summary>
        public static PropertyList Parse(string xml)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            XDocument document;
            using (var reader = XmlReader.Create(new StringReader(xml), settings))
            {
                document = XDocument.Load(reader);
            }

            var root = document.Root;
            var dict = (root != null && root.Name.LocalName == "plist" ? root.Elements().FirstOrDefault() : root);
            if (dict == null || dict.Name.LocalName != "dict")
            {
                throw new FormatException("The property list has no root dict.");
            }

            var result = new PropertyList();
            ReadDict(dict, result);
            return result;
        }

        private static void ReadDict(XElement dict, IDictionary<string, object> into)
        {
            // A dict holds <key> elements each followed by its value element.
            string key = null;
            foreach (var element in dict.Elements())
            {
                if (element.Name.LocalName == "key")
                {
                    key = element.Value;
                }
                else if (key != null)
                {
                    into[key] = ReadValue(element);
                    key = null;
                }
            }
        }

        private static object ReadValue(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "string":
                    return element.Value;
                case "integer":
                    return long.Parse(element.Value, CultureInfo.InvariantCulture);
                case "real":
                    return double.Parse(element.Value, CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
                case "date":
                    return DateTime.Parse(element.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                case "data":
                    return Convert.FromBase64String(element.Value);
                case "array":
                    return element.Elements().Select(ReadValue).ToList();
                case "dict":
                    var dict = new Dictionary<string, object>();
                    ReadDict(element, dict);
                    return dict;
                default:
                    throw new FormatException("Unknown property list element <" + element.Name.LocalName + ">.");
            }
        }
    }
}
