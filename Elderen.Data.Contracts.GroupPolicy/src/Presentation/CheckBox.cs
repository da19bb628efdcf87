/*
 * Describes a check box in a policy's presentation, with one setting of its own, DefaultChecked,
 * which is stored as an XML attribute and a data member.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Presentation
{
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "CheckBox")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
	public class CheckBox : PresentationElement
	{
		private bool defaultCheckedField;

		/// <summary>
		/// False matches the DefaultValueAttribute, so defaultChecked appears in the XML only when
		/// it is true, and an absent attribute reads back as false.
		/// </summary>
		public CheckBox()
		{
			this.defaultCheckedField = false;
		}

		[XmlAttribute(AttributeName = "defaultChecked")]
		[System.ComponentModel.DefaultValueAttribute(false)]
		[DataMember]
		public bool DefaultChecked
		{
			get
			{
				return this.defaultCheckedField;
			}
			set
			{
				this.defaultCheckedField = value;
				RaisePropertyChanged("DefaultChecked");
			}
		}
	}
}
