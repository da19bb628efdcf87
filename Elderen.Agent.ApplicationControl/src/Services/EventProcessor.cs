/*
 * Runs a dedicated background thread that passes queued EventProperties to every resolved
 * IEventProcessorHandler. Enqueue adds the event to a concurrent queue and signals an auto-reset
 * event. The thread wakes on that signal or on the terminate event, drains the whole queue while
 * impersonating the identity captured at construction, and then waits again. Handlers are fetched
 * lazily from the provider and fetched again while the list is empty. Stop or Dispose signals
 * termination, after which the thread drains whatever is left once more before it exits.
 */
using Elderen.Agent.ApplicationControl.Interop;
using Elderen.Agent.ApplicationControl.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using Zendedex.Logging;

namespace Elderen.Agent.ApplicationControl.Services
{
    public sealed class EventProcessor : IEventProcessor, IDisposable
    {
        /// <summary>
        /// Pause after an unexpected failure before the loop tries again. A terminate signal during
        /// the pause ends the thread instead.
        /// </summary>
        private const int FailureWaitRetryTimeoutMs = 10000;

        private readonly IApplicationLog _log;
        private readonly IEventProcessorHandlersProvider _epp;
        private readonly Thread _thread;
        private readonly ManualResetEvent _terminate = new ManualResetEvent(false);
        /// <summary>
        /// Auto-reset, so several Enqueue calls made before the thread wakes produce a single
        /// wake-up. Nothing is missed, because each wake drains the queue until it is empty.
        /// </summary>
        private readonly AutoResetEvent _eventsAdded = new AutoResetEvent(false);
        private readonly ConcurrentQueue<EventProperties> _events = new ConcurrentQueue<EventProperties>();
        private readonly WindowsImpersonationHelper _workerThreadIdentity;

        public bool IsAlive => _thread?.IsAlive == true;

        public EventProcessor(IApplicationLog log, IEventProcessorHandlersProvider epp)
        {
            _log = log;
            _epp = epp ?? throw new ArgumentNullException(nameof(epp));
            _thread = new Thread(OnStart)
            {
                IsBackground = true
            };
            // The identity is captured on the constructing thread before the worker starts, so
            // every handler call later runs under that identity.
            _workerThreadIdentity = WindowsImpersonationHelper.CaptureCurrent(log);
            _thread.Start();
        }

        public void Dispose()
        {
            Stop();
            _terminate.Dispose();
            _workerThreadIdentity.Dispose();
        }

        public void Enqueue(EventProperties evt)
        {
            _events.Enqueue(evt);
            _eventsAdded.Set();
        }

        public void Stop()
        {
            _terminate.Set();
            // Waits at most 2.5 seconds. The result of Join is not checked, so Stop returns even
            // if the thread is still running.
            _thread.Join(2500);
        }

        private void OnStart()
        {
            try
            {
                // When both handles are set, WaitAny returns the lowest signaled index, so
                // terminate at index 0 wins over eventsAdded.
                var waitAny1 = new WaitHandle[]
                {
                    _terminate,
                    _eventsAdded
                };

                _log.Info("Event processor is running.");

                IImmutableList<IEventProcessorHandler> handlers = null;
                // Caches the provider's handlers. An empty or not-yet-fetched list is fetched
                // again on the next call, so a wake that finds no handlers retries on the
                // following one.
                IImmutableList<IEventProcessorHandler> ensureHandlers()
                {
                    if (handlers == null || handlers.Count == 0)
                    {
                        handlers = _epp.GetHandlers().ToImmutableList();
                    }

                    return handlers;
                }

                while (!_terminate.WaitOne(0))
                {
                    try
                    {
                        var idx = WaitHandle.WaitAny(waitAny1);
                        if (idx == 0)            //  _terminate handle
                        {
                            break;
                        }

                        ProcessEvents(ensureHandlers());
                    }
                    catch (ThreadAbortException)
                    {
                        break;
                    }
                    catch (Exception exc)
                    {
                        _log.Exception(exc, "Event processor failed.");
                        // Returns true, and the loop breaks, if terminate is signaled during the
                        // pause.
                        if (_terminate.WaitOne(FailureWaitRetryTimeoutMs))
                        {
                            break;
                        }
                    }
                }

                _log.Info("Event processor is shutting down.");

                //  need to process remaining events
                ProcessEvents(ensureHandlers());
            }
            catch
            {
                /* dead thread */
            }
        }
        /// <summary>
        /// Dequeues until the queue is empty, which includes events enqueued while this drain is
        /// running. Events whose PolicySendFeedback is false are dequeued and dropped.
        /// </summary>
        private void ProcessEvents(IEnumerable<IEventProcessorHandler> handlers)
        {
            using (_workerThreadIdentity.Impersonate())
            {
                while (_events.TryDequeue(out var evt))
                {
                    Guid? policyId = default;
                    try
                    {

                        // policyId stays null when PolicyId is not a GUID; it is used only in log
                        // messages, which then print empty braces.
                        if (Guid.TryParse(evt.PolicyId, out var policyGuid))
                        {
                            policyId = policyGuid;
                        }

                        if (evt.PolicySendFeedback)
                        {
                            foreach (var handler in handlers)
                            {
                                // If reading handler.Name throws, the log names the handler
                                // "unknown". A failing handler does not stop the others from
                                // receiving the event.
                                string name = "unknown";
                                try
                                {
                                    name = handler.Name;
                                    handler.ProcessEvent(evt);
                                }
                                catch (ThreadAbortException)
                                {
                                    // Rethrown instead of logged, so an abort is not reported as
                                    // an ordinary handler failure.
                                    throw;
                                }
                                catch (Exception exc)
                                {
                                    _log.Exception(exc, $"Handler \"{name}\" failed to process event for policy {{{policyId}}}.");
                                }
                            }
                        }

                    }
                    catch (Exception exc)
                    {
                        _log.Exception(exc, $"Failed to process feedback for policy {{{policyId}}}.");
                    }
                }
            }
        }
    }
}
