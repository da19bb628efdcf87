/*
 * Describes a dropdown list in a policy's presentation, with a noSort flag and an optional default
 * item number.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Presentation
{
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "DropdownList")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
	public class DropdownList : PresentationElement
	{
		private bool noSortField;

		private uint defaultItemField;

		private bool defaultItemFieldSpecified;

		public DropdownList()
		{
			this.noSortField = false;
		}

		[XmlAttribute(AttributeName = "noSort")]
		[System.ComponentModel.DefaultValueAttribute(false)]
		[DataMember]
		public bool NoSort
		{
			get
			{
				return this.noSortField;
			}
			set
			{
				this.noSortField = value;
				RaisePropertyChanged("NoSort");
			}
		}

		[XmlAttribute(AttributeName = "defaultItem")]
		[DataMember]
		public uint DefaultItem
		{
			get
			{
				return this.defaultItemField;
			}
			set
			{
				this.defaultItemField = value;
				RaisePropertyChanged("DefaultItem");
			}
		}

		/// <summary>
		/// XmlSerializer treats a bool named DefaultItemSpecified as the presence flag for
		/// DefaultItem. When the flag is false, the defaultItem attribute is not written, and
		/// reading an element that has the attribute sets the flag to true. XmlIgnore keeps the
		/// flag itself out of the XML, while DataMember still carries it.
		/// </summary>
		[XmlIgnore()]
		[DataMember]
		public bool DefaultItemSpecified
		{
			get
			{
				return this.defaultItemFieldSpecified;
			}
			set
			{
				this.defaultItemFieldSpecified = value;
				RaisePropertyChanged("DefaultItemSpecified");
			}
		}
	}
}
