using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Agent.ClientItems
{
    /// <summary>
    /// One client item of an update and what the update did to it.
    /// </summary>
    public class ClientItemUpdateResult
    {
        public ClientItemUpdateResult(ClientItem clientItem, ClientItemUpdateResultType resultType)
        {
            ClientItem = clientItem;
            ResultType = resultType;
        }

        public ClientItem ClientItem { get; }

        public ClientItemUpdateResultType ResultType { get; }
    }
}
