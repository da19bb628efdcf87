/*
 * Holds the settings of a single-string policy element: required, maximum length, expandable and
 * soft. Each is serialized as an XML attribute and as a data member, and each setter raises a
 * change notification named after its property.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Elements
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "TextElement")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Elements/")]
	public class TextElement : Element
	{
		private bool requiredField;

		private uint maxLengthField;

		private bool expandableField;

		private bool softField;

		/// <summary>
		/// Each value equals its property's DefaultValueAttribute. For example, MaxLength 1023 is
		/// left out of the XML on write and restored here on read. Changing one without the other
		/// would make an omitted attribute read back as a different value from the one that was
		/// written.
		/// </summary>
		public TextElement()
		{
			this.requiredField = false;
			this.maxLengthField = ((uint)(1023));
			this.expandableField = false;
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

		[XmlAttribute(AttributeName = "expandable")]
		[System.ComponentModel.DefaultValueAttribute(false)]
		[DataMember]
		public bool Expandable
		{
			get
			{
				return this.expandableField;
			}
			set
			{
				this.expandableField = value;
				RaisePropertyChanged("Expandable");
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
