using System;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Linq;

namespace Zendedex.PropertyLists
{
    /// <summary>
    /// Represents an object that provides methods to serialize and deserialize objects to and from <see cref="XElement"/>.
    /// </summary>
    /// <remarks>
    /// This interface provides a contract for the type being serialized to be of type <see cref="object"/>. To provide a stronger contract see <see cref="IElementSerializer{TValue}"/>.
    /// </remarks>
    public interface IElementSerializer
    {
        /// <summary>
        /// Serializes an object to an <see cref="XElement"/>.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <remarks>
        /// This method provides a contract for serializing an object of Type Value to an instance of <see cref="XElement"/>.
        /// </remarks>
        XElement Serialize(object value);

        /// <summary>
        /// Given an element, deserializes the element to an object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        object Deserialize(XElement element);
    }

    /// <summary>
    /// Represents an object that provides methods to serialize and deserialize objects to and from <see cref="XElement"/>.
    /// </summary>
    /// <typeparam name="TValue">An instance of type T to serialize.</typeparam>
    public interface IElementSerializer<TValue> : IElementSerializer
    {
        /// <summary>
        /// Given an instance of type T to serialize.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        XElement Serialize(TValue value);

        /// <summary>
        /// Given an element, deserializes the element to an object of Type T;
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        new TValue Deserialize(XElement element);
    }
}
