/*
 * Supplies EventProcessor with its handlers by asking the injected resolver for every registered
 * IEventProcessorHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Zendedex;

namespace Elderen.Agent.ApplicationControl.Services
{
    [Export(typeof(IEventProcessorHandlersProvider))]
    public sealed class EventProcessorHandlersProvider : IEventProcessorHandlersProvider
    {
        private readonly IResolver _resolver;

        public EventProcessorHandlersProvider(IResolver resolver)
        {
            _resolver = resolver ?? throw new ArgumentNullException(nameof(resolver));
        }

        /// <summary>
        /// ResolveAll runs on each call and nothing is cached here. Any caching is left to the
        /// caller.
        /// </summary>
        public IEnumerable<IEventProcessorHandler> GetHandlers()
        {
            return _resolver.ResolveAll<IEventProcessorHandler>();
        }
    }
}
