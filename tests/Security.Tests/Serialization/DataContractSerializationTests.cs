/*
 * Round-trips an Envelope whose Body is declared as Payload but holds a NotePayload, relying on
 * DynamicKnownType to carry the derived type. It also checks that an unrecognised root element is
 * refused. Finally, it checks that looking up the contract name Payload returns Payload, even
 * though ImpostorPayload declares the same name and namespace.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;
using Elderen.Serialization;
using Security.Tests.Serialization;
using Xunit;
using Zendedex.Serialization;
using Zendedex.Tasks;
using Zendedex.Utils;
using Zendedex.Xml;

[assembly: SerializationFactoryAssembly]

namespace Security.Tests.Serialization
{
	[DataContract(Namespace = "urn:security-tests")]
	public class Envelope
	{
		/// <summary>Declared as the base; the derived payload is only known dynamically.</summary>
		[DataMember]
		[DynamicKnownType]
		public Payload Body { get; set; }
	}

	[DataContract(Namespace = "urn:security-tests")]
	public class Payload
	{
	}

	[DataContract(Namespace = "urn:security-tests")]
	public class NotePayload : Payload
	{
		[DataMember]
		public string Text { get; set; }
	}

	/// <summary>Same contract name as Payload, in another CLR type.</summary>
	[DataContract(Name = "Payload", Namespace = "urn:security-tests")]
	public class ImpostorPayload
	{
	}

	/// <summary>Data-contract serialization with dynamic known types.</summary>
	public class DataContractSerializationTests
	{
		/// <summary>
		/// Builds a new serializer for each test from its task-scheduler and XML-document
		/// dependencies.
		/// </summary>
		private static DataContractSerializerImpl CreateSerializer()
		{
			return new DataContractSerializerImpl(new TaskSchedulerProvider(new EnvironmentProvider()), new XmlDocumentFactory());
		}

		[Fact]
		public void DerivedPayloadRoundTripsThroughItsDynamicKnownType()
		{
			var serializer = CreateSerializer();

			string xml = serializer.Serialize(new Envelope { Body = new NotePayload { Text = "hello" } });
			var envelope = serializer.Deserialize<Envelope>(xml);

			// The body comes back as NotePayload, not as the declared Payload, and its text is
			// intact.
			Assert.Equal("hello", Assert.IsType<NotePayload>(envelope.Body).Text);
		}

		[Fact]
		public void UnknownRootIsRefused()
		{
			// No known contract is named Nothing in urn:nowhere.
			Assert.Throws<UnknownDataContractException>(() =>
				CreateSerializer().Deserialize(XElement.Parse("<Nothing xmlns='urn:nowhere'/>")));
		}

		[Fact]
		public void DuplicateContractNameKeepsTheFirstType()
		{
			// Payload's contract name defaults to its class name, so both types claim the name
			// Payload in urn:security-tests.
			Assert.Equal(typeof(Payload), SerializationFactory.GetDataContractType(new System.Xml.XmlQualifiedName("Payload", "urn:security-tests")));
		}
	}
}
