/*
 * Queues log entries and writes them to a Microsoft.Extensions.Logging logger on a background
 * task, so callers of Write never wait on the underlying writer. The constructor creates the
 * category logger and starts DispatchEvents, which drains the shared queue until the shared
 * cancellation source is cancelled. Process turns each entry's TraceEventType severity into a
 * LogLevel. Stop, and the finalizer through it, cancel that source to end the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Elderen.Diagnostics
{
    public class ClientProfileLogger :
        ILogger
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logWriter;
        /// <summary>
        /// Unbounded queue shared by Write, the producer, and the dispatch task, the consumer;
        /// adding to it does not block.
        /// </summary>
        private BlockingCollection<LogEntry> _entryQueue = new BlockingCollection<LogEntry>();
        /// <summary>
        /// One token ends the dispatch loop: it is passed both to StartNew and to every TryTake.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly string _category;

        public ClientProfileLogger(ILoggerFactory loggerFactory, string category)
        {
            _logWriter = loggerFactory.CreateLogger(category);
            _category = category;
            // The consumer starts inside the constructor, so entries written right after
            // construction are already being drained.
            Task.Factory.StartNew(DispatchEvents, _cancellationTokenSource.Token);
        }

        ~ClientProfileLogger()
        {
            // Cancels the dispatch loop when the instance is collected without an explicit Stop.
            Stop(true);
        }

        public virtual void Write(LogEntry logEntry)
        {
#pragma warning disable 168
            try
            {
                // Any exception from the add is caught and discarded, so a logging call does not
                // throw to its caller.
                _entryQueue.TryAdd(logEntry);
            }
            catch (Exception ex)
            {
            }
#pragma warning restore 168
        }

        protected virtual void Process(LogEntry logEntry)
        {
            switch (logEntry.Severity)
            {
                case System.Diagnostics.TraceEventType.Critical:
                    // Every branch passes the entry as state and a null exception, so the
                    // formatter yields FormattedMessage followed by a space, because a null
                    // exception interpolates as empty text.
                    _logWriter.Log(LogLevel.Critical, logEntry.EventId, logEntry, null, (state, ex) => $"{state.FormattedMessage} {ex}");
                    break;
                case System.Diagnostics.TraceEventType.Error:
                    _logWriter.Log(LogLevel.Error, logEntry.EventId, logEntry, null, (state, ex) => $"{state.FormattedMessage} {ex}");
                    break;
                case System.Diagnostics.TraceEventType.Warning:
                    _logWriter.Log(LogLevel.Warning, logEntry.EventId, logEntry, null, (state, ex) => $"{state.FormattedMessage} {ex}");
                    break;
                case System.Diagnostics.TraceEventType.Information:
                    _logWriter.Log(LogLevel.Information, logEntry.EventId, logEntry, null, (state, ex) => $"{state.FormattedMessage} {ex}");
                    break;
                // Verbose and every other TraceEventType value (Start, Stop, Suspend and so on)
                // are written at Debug.
                default:
                    _logWriter.Log(LogLevel.Debug, logEntry.EventId, logEntry, null, (state, ex) => $"{state.FormattedMessage} {ex}");
                    break;
            }
        }

        protected virtual void DispatchEvents()
        {
            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    LogEntry logEntry;
                    // Each take waits at most 1000 ms; a timeout returns false and hands control
                    // back to the outer loop to re-check cancellation. Once cancelled, TryTake
                    // throws OperationCanceledException, which the catch absorbs, and the outer
                    // loop exits with any entries still queued left unprocessed.
                    while (_entryQueue.TryTake(out logEntry, 1000, _cancellationTokenSource.Token))
                    {
                        Process(logEntry);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
        
        /// <summary>
        /// Either value of immediate ends up cancelling the token; with true, the call is skipped
        /// when cancellation was already requested.
        /// </summary>
        public void Stop(bool immediate)
        {
            if (!immediate)
            {
                _cancellationTokenSource.Cancel();
            }
            else if (!_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }
        }
    }
}
