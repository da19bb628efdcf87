/*
 * Pairs a processor that saves display XAML actions from client items with a storage contract that
 * saves one XAML string for each item ID.
 */
using Elderen.Data.Contracts.Agent.ClientItems;
using System.Collections.Generic;

namespace Elderen.Agent.ApplicationControl
{
    public interface IDisplayXamlActionProcessor
    {
        void SaveDisplayXamlActions(IEnumerable<ClientItem> clientItems);
    }

    public interface IDisplayXamlActionProcessorStorage
    {
        void SaveDisplayXamlAction(System.Guid itemId, string xaml);
    }
}
