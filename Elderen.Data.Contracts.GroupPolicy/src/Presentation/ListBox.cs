/*
 * Declares no members of its own; it gives the inherited presentation data its own XML type name
 * and data contract.
 */
namespace Elderen.Data.Contracts.GroupPolicy.Presentation
{
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[XmlType(Namespace = "http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions", TypeName = "ListBox")]
	[DataContract(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
	public class ListBox : PresentationElement
	{
	}
}
