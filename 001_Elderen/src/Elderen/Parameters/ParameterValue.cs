using System;
using System.Runtime.Serialization;
using Elderen.Collections.ObjectModel;

namespace Elderen.Parameters
{
	/// <summary>A named value supplied for a parameter</summary>
	[Serializable]
	[DataContract(Namespace = "http://schemas.elderen.com/Parameters")]
	public class ParameterValue : IKeyedByString
	{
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
	}
}
