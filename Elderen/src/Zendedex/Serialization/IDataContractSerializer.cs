using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Zendedex.Serialization
{
	/// <summary>
	/// Serializes/Deserializes to/from Xml
	/// </summary>
	public interface IDataContractSerializer
	{
		/// <summary>
		/// Serializes an object to its XML form
		/// </summary>
		/// <param name="value">The value to be serialized</param>
		/// <param name="writer">The XML destination of the serialized object</param>
		void Serialize(object value, XmlWriter writer);

		/// <summary>
		/// Serializes an object to its XML form
		/// </summary>
		/// <param name="value">The value to be serialized</param>
		string Serialize(object value);

		/// <summary>
		/// Deserializes into an object from its XML form
		/// </summary>
		object Deserialize(XmlReader r);

		/// <summary>
		/// Deserializes into an object of type T from its XML form
		/// </summary>
		/// <param name="r">The XML source to be deserialized</param>
		T Deserialize<T>(XmlReader r) where T : class;

		/// <summary>
		/// Deserializes into an object of type T from its XML form
		/// </summary>
		/// <param name="xml">The XML source to be deserialized</param>
		T Deserialize<T>(string xml) where T : class;

		/// <summary>
		/// Deserializes into an object from its XML form
		/// </summary>
		/// <param name="xe">The XML source to be deserialized</param>
		object Deserialize(XElement xe);

		/// <summary>
		/// Deserializes into an object from its XML form
		/// </summary>
		/// <param name="xe">The XML source to be deserialized</param>
		T Deserialize<T>(XElement xe) where T : class;

		/// <summary>
		/// Deserializes into an object from its XML form
		/// </summary>
		/// <param name="element">The XML source to be deserialized</param>
		T Deserialize<T>(XmlElement element) where T : class;

		/// <summary>
		/// Deserializes into a sequence of objects of type T from its XML form
		/// </summary>
		/// <param name="xml">The XML source to be deserialized</param>
		IEnumerable<T> DeserializeContracts<T>(string xml) where T : class;

		/// <summary>
		/// Deserializes into a sequence of objects of type T from its XML form
		/// </summary>
		/// <param name="xelement">The XML source to be deserialized</param>
		IEnumerable<T> DeserializeContracts<T>(XElement xelement) where T : class;

		/// <summary>
		/// Deserializes an XML element into its object form
		/// </summary>
		/// <param name="element">The element to be deserialized</param>
		object Deserialize2(XmlElement element);
	}
}
