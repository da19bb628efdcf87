/*
 * Describes a combo box in a policy's presentation: a label, a default text, a list of suggestions
 * and a noSort flag. Label and Default are written as child elements, the suggestions as repeated
 * sibling elements, and noSort as an attribute, each setter raising a change notification.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Presentation
{
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "ComboBox")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
	public class ComboBox : PresentationElement
	{
		private string labelField;

		private string defaultField;

		private string[] suggestionField;

		private bool noSortField;

		/// <summary>
		/// Only noSort gets a value here. Label, Default and Suggestions start as null and are left
		/// out of the XML while they stay null.
		/// </summary>
		public ComboBox()
		{
			this.noSortField = false;
		}

		[XmlElement(ElementName = "label")]
		[DataMember]
		public string Label
		{
			get
			{
				return this.labelField;
			}
			set
			{
				this.labelField = value;
				RaisePropertyChanged("Label");
			}
		}

		[XmlElement(ElementName = "default")]
		[DataMember]
		public string Default
		{
			get
			{
				return this.defaultField;
			}
			set
			{
				this.defaultField = value;
				RaisePropertyChanged("Default");
			}
		}

		/// <summary>
		/// XmlElement on an array writes one suggestion element per item, with no wrapper element;
		/// a null array writes none.
		/// </summary>
		[XmlElement("suggestion")]
		[DataMember]
		public string[] Suggestions
		{
			get
			{
				return this.suggestionField;
			}
			set
			{
				this.suggestionField = value;
				RaisePropertyChanged("Suggestions");
			}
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
	}
}
