/*
 * Describes a numeric text box for unsigned 64-bit values: a starting value, a spin flag and a
 * spin step. Each is an XML attribute and a data member whose setter raises a change notification.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Presentation
{
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "LongDecimalTextBox")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
	public class LongDecimalTextBox : PresentationElement
	{
		private ulong defaultValueField;

		private bool spinField;

		private ulong spinStepField;

		/// <summary>
		/// These values match the ulong-typed DefaultValueAttributes, so DefaultValue 1 is left out
		/// on write and an absent attribute reads back as 1. DataContractSerializer skips this
		/// constructor and takes its values from the stream.
		/// </summary>
		public LongDecimalTextBox()
		{
			this.defaultValueField = ((ulong)(1));
			this.spinField = true;
			this.spinStepField = ((ulong)(1));
		}

		[XmlAttribute(AttributeName = "defaultValue")]
		[System.ComponentModel.DefaultValueAttribute(typeof(ulong), "1")]
		[DataMember]
		public ulong DefaultValue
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
		[System.ComponentModel.DefaultValueAttribute(typeof(ulong), "1")]
		[DataMember]
		public ulong SpinStep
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
