namespace Elderen.Wfp
{
    /// <summary>
    /// How a condition's field is compared with its value; numbered as the native FWP_MATCH_TYPE.
    /// </summary>
    public enum MatchType
    {
        /// <summary>FWP_MATCH_EQUAL.</summary>
        Equal = 0,
    }
}
