/*
 * Abstract base that pairs a refId with a value. RefId becomes an XML attribute, and through
 * XmlText, Value becomes the element's own text content, so an instance serializes as one element
 * carrying an attribute and text.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Presentation
{
	using Elderen.Attributes;
	using Elderen.Collections;
	using Elderen.Data;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	/// <summary>
	/// These XmlInclude entries register six types, so XmlSerializer can write and read instances
	/// of them held through a DataElementContent reference.
	/// </summary>
	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "DataElementContent")]
	[XmlInclude(typeof(ListBox))]
	[XmlInclude(typeof(DropdownList))]
	[XmlInclude(typeof(CheckBox))]
	[XmlInclude(typeof(MultiTextBox))]
	[XmlInclude(typeof(LongDecimalTextBox))]
	[XmlInclude(typeof(DecimalTextBox))]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Elements/")]
	public abstract class DataElementContent : BaseGroupPolicyContract
	{
		
		private string refIdField;
		
		private string valueField;

		protected DataElementContent()
		{
		}

		[XmlAttribute(AttributeName = "refId")]
		[DataMember]
		public string RefId
		{
			get
			{
				return this.refIdField;
			}
			set
			{
				this.refIdField = value;
				RaisePropertyChanged("RefId");
			}
		}

		[XmlText()]
		[DataMember]
		public string Value
		{
			get
			{
				return this.valueField;
			}
			set
			{
				this.valueField = value;
				RaisePropertyChanged("Value");
			}
		}
	}
}
