/*
 * Supplies a sequence of event processor handlers through GetHandlers.
 */
using Elderen.Agent.ApplicationControl.Configurators;
using System.Collections.Generic;

namespace Elderen.Agent.ApplicationControl.Services
{
    public interface IEventProcessorHandlersProvider
    {
        IEnumerable<IEventProcessorHandler> GetHandlers();
    }
}
