/*
 * Abstract base for presentation entries that refer to a policy element through RefId, which is
 * stored as the refId XML attribute.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Presentation
{
	using Elderen.Attributes;
	using Elderen.Collections;
	using Elderen.Data;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	/// <summary>
	/// XmlInclude lets XmlSerializer handle ComboBox and TextBox instances held through a
	/// DataElement reference, writing each with an xsi:type.
	/// </summary>
	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "DataElement")]
	[XmlInclude(typeof(ComboBox))]
	[XmlInclude(typeof(TextBox))]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Elements/")]
	public abstract class DataElement : BaseGroupPolicyContract
	{
		
		private string refIdField;

		protected DataElement()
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
	}
}
