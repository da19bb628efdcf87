/*
 * A named handler that processes one EventProperties item per ProcessEvent call.
 */
using Elderen.Agent.ApplicationControl.Interop;

namespace Elderen.Agent.ApplicationControl.Services
{
    public interface IEventProcessorHandler
    {
        string Name { get; }
        void ProcessEvent(EventProperties evt);
    }
}
