/*
 * Holds the settings of a policy element that takes several strings: a required flag, a maximum
 * length, a maximum number of strings and a soft flag. Each is an XML attribute and a data member.
 * Each setter stores the value and then passes the property name to the inherited
 * RaisePropertyChanged, so the string literal must follow any rename.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Elements
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[Serializable()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "MultiTextElement")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Elements/")]
	public class MultiTextElement : Element
	{
		private bool requiredField;

		private uint maxLengthField;

		private uint maxStringsField;

		private bool softField;

		/// <summary>
		/// These defaults (1023 and 0) mirror the DefaultValueAttribute values, so an attribute
		/// left out on write because it equals its default reads back as the same value.
		/// DataContractSerializer doesn't run this constructor, so it takes all four values from
		/// the stream.
		/// </summary>
		public MultiTextElement()
		{
			this.requiredField = false;
			this.maxLengthField = ((uint)(1023));
			this.maxStringsField = ((uint)(0));
			this.softField = false;
		}

		[XmlAttribute(AttributeName = "required")]
		[System.ComponentModel.DefaultValueAttribute(false)]
		[DataMember]
		public bool Required
		{
			get
			{
				return this.requiredField;
			}
			set
			{
				this.requiredField = value;
				RaisePropertyChanged("Required");
			}
		}

		[XmlAttribute(AttributeName = "maxLength")]
		[System.ComponentModel.DefaultValueAttribute(typeof(uint), "1023")]
		[DataMember]
		public uint MaxLength
		{
			get
			{
				return this.maxLengthField;
			}
			set
			{
				this.maxLengthField = value;
				RaisePropertyChanged("MaxLength");
			}
		}

		[XmlAttribute(AttributeName = "maxStrings")]
		[System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
		[DataMember]
		public uint MaxStrings
		{
			get
			{
				return this.maxStringsField;
			}
			set
			{
				this.maxStringsField = value;
				RaisePropertyChanged("MaxStrings");
			}
		}

		[XmlAttribute(AttributeName = "soft")]
		[System.ComponentModel.DefaultValueAttribute(false)]
		[DataMember]
		public bool Soft
		{
			get
			{
				return this.softField;
			}
			set
			{
				this.softField = value;
				RaisePropertyChanged("Soft");
			}
		}
	}
}
