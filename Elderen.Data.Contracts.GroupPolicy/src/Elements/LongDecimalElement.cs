/*
 * Holds the settings of a policy element that takes an unsigned 64-bit number: whether it is
 * required, its minimum and maximum, whether it is stored as text, and a soft flag. Each property
 * is written as an XML attribute for XmlSerializer and as a data member for
 * DataContractSerializer. Each setter stores the value and then passes the property name as a
 * string to the inherited RaisePropertyChanged, so renaming a property means updating that literal
 * as well.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Elements
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[Serializable()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "LongDecimalElement")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Elements/")]
	public class LongDecimalElement : Element
	{
		private bool requiredField;

		private ulong minValueField;

		private ulong maxValueField;

		private bool storeAsTextField;

		private bool softField;

		/// <summary>
		/// These values must match each property's DefaultValueAttribute. XmlSerializer leaves out
		/// an attribute whose value equals that default, and it leaves the field alone when the
		/// attribute is absent. For example, MaxValue 9999 is written as nothing and reads back as
		/// 9999 only because both places say 9999.
		/// </summary>
		public LongDecimalElement()
		{
			this.requiredField = false;
			this.minValueField = ((ulong)(0));
			this.maxValueField = ((ulong)(9999));
			this.storeAsTextField = false;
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

		[XmlAttribute(AttributeName = "minValue")]
		[System.ComponentModel.DefaultValueAttribute(typeof(ulong), "0")]
		[DataMember]
		public ulong MinValue
		{
			get
			{
				return this.minValueField;
			}
			set
			{
				this.minValueField = value;
				RaisePropertyChanged("MinValue");
			}
		}

		[XmlAttribute(AttributeName = "maxValue")]
		[System.ComponentModel.DefaultValueAttribute(typeof(ulong), "9999")]
		[DataMember]
		public ulong MaxValue
		{
			get
			{
				return this.maxValueField;
			}
			set
			{
				this.maxValueField = value;
				RaisePropertyChanged("MaxValue");
			}
		}

		[XmlAttribute(AttributeName = "storeAsText")]
		[System.ComponentModel.DefaultValueAttribute(false)]
		[DataMember]
		public bool StoreAsText
		{
			get
			{
				return this.storeAsTextField;
			}
			set
			{
				this.storeAsTextField = value;
				RaisePropertyChanged("StoreAsText");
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
