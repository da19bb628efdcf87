/*
 * Contract that accepts EventProperties items one at a time through Enqueue.
 */
using Elderen.Agent.ApplicationControl.Interop;

namespace Elderen.Agent.ApplicationControl.Services
{
    public interface IEventProcessor
    {
        void Enqueue(EventProperties evt);
    }
}
