using System.Xml;

namespace Elderen.Extensions
{
    /// <summary>
    /// Serializes a contract (a client item or a signable event) to an XmlElement, for callers
    /// that pick nodes out of it or sign it in place.
    /// </summary>
    public static class DataContractObjectValueExtensions
    {
        /// <summary>
        /// The element is the root of a new document that keeps whitespace as written, so a
        /// signature computed over it matches the serialized text.
        /// </summary>
        public static XmlElement DataContractSerializeObjectValue(this object value)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(value.DataContractSerialize());
            return document.DocumentElement;
        }
    }
}
