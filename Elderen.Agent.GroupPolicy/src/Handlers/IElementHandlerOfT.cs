using Elderen.Data.Contracts.GroupPolicy.Elements;

namespace Elderen.Agent.GroupPolicy.Handlers
{
    /// <summary>
    /// The handler exported for one element type; resolved by the element's runtime type and then
    /// called through <see cref="IElementHandler"/>.
    /// </summary>
    public interface IElementHandler<TElement> : IElementHandler where TElement : Element
    {
    }
}
