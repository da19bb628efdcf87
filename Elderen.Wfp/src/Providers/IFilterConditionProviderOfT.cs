using Elderen.Data.Contracts.Wfp.Conditions;

namespace Elderen.Wfp.Providers
{
    /// <summary>
    /// The provider registered for one type of <see cref="NetworkFilterCondition"/>; looked up by
    /// the condition's runtime type.
    /// </summary>
    public interface IFilterConditionProvider<TCondition> : IFilterConditionProvider
        where TCondition : NetworkFilterCondition
    {
    }
}
