/*
 * Strips XmlElementAttribute and XmlArrayItemAttribute entries that have no element name from an
 * XmlAttributes instance.
 */
namespace Elderen.Extensions
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public static class XmlAttributesExtensions
    {
        /// <summary>
        /// The two passes touch separate collections, so their order does not change the result.
        /// </summary>
        public static void Clean(this XmlAttributes attr)
        {   
            // clean up nods without specified names
            attr.CleanXmlArrayItems();
            attr.CleanXmlElements();
        }

        public static void CleanXmlElements(this XmlAttributes attr)
        {
            // clean up nods without specified names

            var removeList = new List<XmlElementAttribute>();

            // Matches are gathered first and removed afterwards, because removing from the
            // collection inside its own foreach would invalidate the enumerator.
            foreach (XmlElementAttribute element in attr.XmlElements)
            {
                if ((element.ElementName == null) || (element.ElementName.Length == 0))
                {
                    removeList.Add(element);
                }
            }

            foreach (XmlElementAttribute removeValue in removeList)
            {
                attr.XmlElements.Remove(removeValue);
            }
        }

        public static void CleanXmlArrayItems(this XmlAttributes attr)
        {
            // clean up nods without specified names

            var removeList = new List<XmlArrayItemAttribute>();

            foreach (XmlArrayItemAttribute element in attr.XmlArrayItems)
            {
                // Null and empty names are both removed, but a name made of spaces is kept.
                if ((element.ElementName == null) || (element.ElementName.Length == 0))
                {
                    removeList.Add(element);
                }
            }

            foreach (XmlArrayItemAttribute removeValue in removeList)
            {
                attr.XmlArrayItems.Remove(removeValue);
            }
        }
    }
}
