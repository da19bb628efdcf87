/*
 * Implements IDataContractSerializer by forwarding to DataContractSerialize and
 * DataContractDeserialize extension methods. Some overloads pass verify: true to them and some
 * don't, so the same XML can be checked differently depending on which overload is called. String
 * input is parsed into an XElement first. DeserializeContracts accepts either a single contract
 * element or an "items" wrapper, and gathers the failures of individual items instead of stopping
 * at the first one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using Elderen.Extensions;

using Zendedex.Tasks;
using Zendedex.Xml;


namespace Zendedex.Serialization
{
	public class DataContractSerializerImpl : IDataContractSerializer
	{
        protected readonly ITaskSchedulerProvider _tsp;
        protected readonly IXmlDocumentFactory _docFactory;

        public DataContractSerializerImpl(ITaskSchedulerProvider tsp, IXmlDocumentFactory docFactory)
        {
            // Both dependencies are rejected when null and kept as protected fields, so derived
            // classes can use them.
            this._tsp = tsp ?? throw new ArgumentNullException(nameof(tsp));
            this._docFactory = docFactory ?? throw new ArgumentNullException(nameof(docFactory));
        }


        public void Serialize(object value, XmlWriter writer)
        {
            writer.DataContractSerialize(value);
        }

        public string Serialize(object value)
        {
            return value.DataContractSerialize();
        }

        public object Deserialize(XmlReader r)
        {
            return r.DataContractDeserialize();
        }

        public T Deserialize<T>(XmlReader r) where T : class
        {
            // Passes verify: true, unlike the generic XmlElement and XElement overloads.
            return r.DataContractDeserialize<T>(verify: true);
        }

        public T Deserialize<T>(string xml) where T : class
        {
            // XElement.Parse throws XmlException on malformed text. The parsed element goes to the
            // XElement overload, which doesn't pass verify.
            return this.Deserialize<T>(XElement.Parse(xml));
        }

        public object Deserialize(XElement xe)
        {
            return xe.DataContractDeserialize(verify: true);
        }

        public T Deserialize<T>(XmlElement element) where T : class
        {
            return element.DataContractDeserialize<T>();
        }

        public T Deserialize<T>(XElement xe) where T : class
        {
            return xe.DataContractDeserialize<T>();
        }

        public IEnumerable<T> DeserializeContracts<T>(string xml) where T : class
        {
            return this.DeserializeContracts<T>(XElement.Parse(xml));
        }

        private IEnumerable<XElement> GetContractElements(XElement xelement)
        {
            // The match is case-insensitive, so <Items> or <ITEMS> also unwraps. Only direct
            // children are returned, and any other root element is treated as a single contract.
            return xelement.Name.LocalName.Equals("items", StringComparison.InvariantCultureIgnoreCase)
                ? xelement.Elements()
                : new[] { xelement };
        }
        private IEnumerable<XmlElement> GetContractElements(XmlElement element)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(element.LocalName, "items")
                ? element.ChildNodes.OfType<XmlElement>()
                : new[] { element };
        }
        /// <summary>
        /// This is an iterator, so nothing runs until the caller enumerates it. Example: an
        /// &lt;items&gt; root with three children, where the second is the wrong type. Enumeration
        /// yields the first and third, and then the finally block throws an AggregateException
        /// holding one InvalidOperationException. The throw also happens if the caller stops early
        /// and the enumerator is disposed.
        /// </summary>
        public IEnumerable<T> DeserializeContracts<T>(XElement xelement) where T : class
        {
            List<Exception> exceptions = null;

            try
            {
                // Get the XElements for the contracts.  If the root element of the supplied XML is an "items" element (e.g., used when the contracts are View
                // contracts returned by a service that returns a List<ViewContract>), then the sub-elements of that root element are also returned.  Otherwise
                // the root element itself is returned.
                var items = this.GetContractElements(xelement);

                foreach (var item in items)
                {
                    T contract;

                    try
                    {
                        // Deserialize the contract.
                        var result = item.DataContractDeserialize(verify: true);

                        // Verify the deserialized contract type.
                        contract = result as T;
                        // A null or mismatched result is turned into an exception here, so it is
                        // reported alongside genuine deserialization errors.
                        if (contract == null)
                            throw new InvalidOperationException($"Contract type \"{result?.GetType()?.FullName ?? "unknown"}\" is not of the expected type \"{typeof(T).FullName}\"");
                    }
                    catch (Exception ex)
                    {
                        // Do not return the deserialized contract if it is not of the expected type.
                        contract = default(T);

                        // Keep track of the exception.
                        (exceptions = exceptions ?? new List<Exception>()).Add(ex);
                    }

                    if (contract != null)
                        yield return contract;
                }
            }
            finally
            {
                // The collected failures are raised only after every item has been tried.
                if ((exceptions != null) && (exceptions.Count > 0))
                    throw new AggregateException($"Failed to deserialize one or more contracts", exceptions);
            }
        }

        public object Deserialize2(XmlElement element)
        {
            return element.DataContractDeserialize<object>();
        }
    }
}
