/*
 * Contract that accepts ACEvent items one at a time through QueueEvent.
 */
using Elderen.Agent.ApplicationControl.Models;

namespace Elderen.Agent.ApplicationControl.Services
{
    public interface IBatchProcessor
    {
        void QueueEvent(ACEvent evt);
    }
}
