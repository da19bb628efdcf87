/*
 * Holds one named metadata value for a parameter. Key returns Name, so renaming an entry changes
 * the key a keyed collection would look it up by.
 */
using System;
using System.Xml.Linq;
using Elderen.Collections.ObjectModel;

namespace Elderen.Parameters
{
	/// <summary>A custom key/value pair attached to a parameter</summary>
	[Serializable]
	public class MetadataValue : IKeyedByXName
	{
		public MetadataValue(XName name, object value)
		{
			Name = name;
			Value = value;
		}

		public XName Name { get; set; }

		public object Value { get; set; }

		public XName Key { get { return Name; } }
	}
}
