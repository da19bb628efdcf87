/*
 * Single-operation WCF contract through which an event derived from BaseEvent is posted to the
 * service.
 */
using Elderen.Data.Contracts.Agent.Events;
using System.ServiceModel;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.Agent.Services
{
    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/",
        Name = "IEventing")]
    public interface IEventing
    {
        /// <summary>
        /// DynamicKnownType is applied so that derived event types can be passed as the BaseEvent
        /// parameter.
        /// </summary>
        [OperationContract]
        [DynamicKnownType(typeof(BaseEvent))]
        void PostEvent(BaseEvent agentEvent);
    }
}
