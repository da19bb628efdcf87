/*
 * Pairs a string with a CompareOption to form one filter criterion. Its setters raise no change
 * notification, so editing a criterion's inner Value does not notify through the owning filter.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("bcd5e35c-3fba-4f38-b6cc-552e14bafed9")]
    public class ComparableStringValue
    {
        private CompareOption _compareBy;
        private string _value;

        [DataMember]
        public CompareOption CompareBy
        {
            get { return _compareBy; }
            set { _compareBy = value; }
        }

        [DataMember]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

    }
}
