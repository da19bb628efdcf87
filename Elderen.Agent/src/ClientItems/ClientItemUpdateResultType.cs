namespace Elderen.Agent.ClientItems
{
    /// <summary>
    /// What an update did to one cached client item.
    /// </summary>
    public enum ClientItemUpdateResultType
    {
        None,
        Added,
        Updated,
        Removed
    }
}
