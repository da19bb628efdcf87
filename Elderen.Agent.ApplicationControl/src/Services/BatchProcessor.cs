/*
 * Base class for consumers that process ACEvent objects in batches. Callers may queue events from
 * any thread. A timer fires once at construction and then every five minutes; each tick starts a
 * BackgroundWorker, which passes up to 100 queued events to the subclass's Process. processLock
 * stops a timer batch and a final flush from running Process at the same time. FinishProcessing,
 * which Dispose also calls, stops the timer and then processes every remaining event on the
 * calling thread. QueueExtensions supplies the bounded dequeue used to cut each batch.
 */
using Elderen.Agent.ApplicationControl.Interop;
using Elderen.Agent.ApplicationControl.Models;
using Elderen.Diagnostics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Elderen.Agent.ApplicationControl.Services
{
    public abstract class BatchProcessor : IBatchProcessor, IDisposable
    {
        /// <summary>
        /// Timer period in milliseconds: 5 × 60 × 1000 = 300000.
        /// </summary>
        private static readonly int FIVE_MINUTES = 300000; // 5m * 60s * 1000ms
        private Timer backgroundTimer;
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        private ConcurrentQueue<ACEvent> pendingEvents = new ConcurrentQueue<ACEvent>();
        private readonly object processLock = new object();

        public BatchProcessor()
        {
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundTimer = new Timer(Timer_Elapsed);

            // A due time of 0 makes the first tick run at once; later ticks follow every
            // FIVE_MINUTES.
            backgroundTimer.Change(0, FIVE_MINUTES);
        }

        public void Dispose()
        {
            FinishProcessing();
        }

        public void QueueEvent(ACEvent evt)
        {
            pendingEvents.Enqueue(evt);
        }

        protected void FinishProcessing()
        {
            Logger.Info("Flushing pending events");
            // Passing -1 for both the due time and the period disables the timer, so no new tick
            // can start a worker batch during the flush.
            backgroundTimer.Change(-1, -1);
            // Waits for a running batch, then processes all remaining events on this thread.
            lock (processLock)
            {
                List<ACEvent> batch;
                // Repeats until GetNextBatch returns an empty list. For example, 250 queued events
                // are processed as 100, 100 and 50, and the fourth call returns 0 items, which
                // ends the loop.
                while ((batch = GetNextBatch()).Count > 0)
                {
                    try
                    {
                        Process(batch);
                    }
                    catch (Exception exc)
                    {
                        // These events were already dequeued and are not put back. The loop then
                        // moves on to the next batch.
                        Logger.Exception(exc, "Failed to process pending events");
                    }
                }
            }

            backgroundWorker.CancelAsync();
        }

        private List<ACEvent> GetNextBatch(int maxRecords = 100)
        {
            // ToList forces the lazy DequeueChunk to run right away, so the items are removed
            // while the caller still holds processLock.
            return pendingEvents.DequeueChunk(maxRecords).ToList();
        }

        private void Timer_Elapsed(object sender)
        {
            // If the previous batch is still running, this tick is skipped instead of queueing a
            // second run.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        protected abstract void Process(List<ACEvent> events);

        /// <summary>
        /// Handles one batch per tick. With 250 events queued, ticks at 0, 5 and 10 minutes process
        /// 100, 100 and 50 events, unless FinishProcessing flushes them first.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            lock (processLock)
            {
                try
                {                
                    var batch = GetNextBatch();
                    if (batch.Count == 0)
                    {
                        Logger.Trace("No events to process");
                        return;
                    }
                    Process(batch);
                }
                catch (Exception exc)
                {
                    Logger.Exception(exc, "Failed to process pending events");
                }
            }
        }
    }

    public static class QueueExtensions
    {
        /// <summary>
        /// Lazy iterator that dequeues items only as they are enumerated. It stops after chunkSize
        /// attempts or when the queue reports Count 0. A TryDequeue that fails still uses up one
        /// attempt, so a chunk can hold fewer items than requested.
        /// </summary>
        public static IEnumerable<T> DequeueChunk<T>(this ConcurrentQueue<T> queue, int chunkSize)
        {
            for (int i = 0; i < chunkSize && queue.Count > 0; i++)
                if (queue.TryDequeue(out T item))
                    yield return item;
        }
    }
}
