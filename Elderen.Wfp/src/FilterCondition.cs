/*
 * Plain holder for one filter condition: a field GUID, a match type and a value that starts as an
 * empty WfpValue. Filter.ToStruct copies each of these into a native condition entry.
 */
namespace Elderen.Wfp
{
    public class FilterCondition
    {
        private WfpValue _conditionValue = new WfpValue();
        private System.Guid _fieldKey;
        private MatchType _matchType;
        public System.Guid FieldKey
        {
            get => _fieldKey;
            set => _fieldKey = value;
        }

        public WfpValue ConditionValue
        {
            get => _conditionValue;
            set => _conditionValue = value;
        }

        public MatchType MatchType
        {
            get => _matchType;
            set => _matchType = value;
        }
    }
}
