using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Collections.ObjectModel;
using Elderen.Serialization;

namespace Elderen.Parameters
{
	/// <summary>A named value supplied for a parameter</summary>
	[Serializable]
	[DataContract(Namespace = "http://schemas.elderen.com/Parameters")]
	[KnownType(nameof(GetKnownTypes))]
	public class ParameterValue : IKeyedByString
	{
		private const string GroupPolicyNamespace = "http://schemas.elderen.example/dc/GroupPolicy/";

		public ParameterValue() { }

		public ParameterValue(string name, object value)
		{
			Name = name;
			Value = value;
		}

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public object Value { get; set; }

		public string Key { get { return Name; } }

		/// <summary>
		/// The types a Value takes beside the primitives: lists of values and text, and the
		/// group-policy values, whose part this one cannot reference, so they are named by their
		/// data contracts among the registered assemblies (as DynamicKnownType finds types).
		/// </summary>
		public static IEnumerable<Type> GetKnownTypes()
		{
			return new[] { "GroupPolicyValue", "ValueDecimal", "ValueLongDecimal", "ValueDelete", "ValueList" }
				.Select(name => SerializationFactory.GetDataContractType(new XmlQualifiedName(name, GroupPolicyNamespace), false))
				.Where(type => type != null)
				.Concat(new[] { typeof(ParameterValue[]), typeof(string[]) });
		}
	}
}
