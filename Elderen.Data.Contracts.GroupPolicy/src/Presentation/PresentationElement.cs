/*
 * Data contract base class for presentation elements; it adds nothing to DataElementContent.
 */
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.GroupPolicy.Presentation {
    [DataContractAttribute(Namespace = "http://schemas.elderen.com/dc/GroupPolicy/Presentation/")]
    public class PresentationElement : DataElementContent {
        public PresentationElement() {
        }
    }
}
