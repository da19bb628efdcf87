/*
 * Describes a numeric text box for unsigned 32-bit values: a starting value, a spin flag and a
 * spin step. Each is an XML attribute and a data member whose setter raises a change notification.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Presentation
{
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "DecimalTextBox")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
	public class DecimalTextBox : PresentationElement
	{
		private uint defaultValueField;

		private bool spinField;

		private uint spinStepField;

		/// <summary>
		/// The starting values (DefaultValue 1, Spin true, SpinStep 1) equal the
		/// DefaultValueAttributes, so an unchanged instance serializes with none of the three
		/// attributes.
		/// </summary>
		public DecimalTextBox()
		{
			this.defaultValueField = ((uint)(1));
			this.spinField = true;
			this.spinStepField = ((uint)(1));
		}

		[XmlAttribute(AttributeName = "defaultValue")]
		[System.ComponentModel.DefaultValueAttribute(typeof(uint), "1")]
		[DataMember]
		public uint DefaultValue
		{
			get
			{
				return this.defaultValueField;
			}
			set
			{
				this.defaultValueField = value;
				RaisePropertyChanged("DefaultValue");
			}
		}

		/// <summary>
		/// Because the default is true, only spin="false" is ever written, and an absent spin
		/// attribute reads back as true from the constructor.
		/// </summary>
		[XmlAttribute(AttributeName = "spin")]
		[System.ComponentModel.DefaultValueAttribute(true)]
		[DataMember]
		public bool Spin
		{
			get
			{
				return this.spinField;
			}
			set
			{
				this.spinField = value;
				RaisePropertyChanged("Spin");
			}
		}

		[XmlAttribute(AttributeName = "spinStep")]
		[System.ComponentModel.DefaultValueAttribute(typeof(uint), "1")]
		[DataMember]
		public uint SpinStep
		{
			get
			{
				return this.spinStepField;
			}
			set
			{
				this.spinStepField = value;
				RaisePropertyChanged("SpinStep");
			}
		}
	}
}
