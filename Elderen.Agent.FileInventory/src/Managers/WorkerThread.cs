using System;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Elderen.Diagnostics;

namespace Elderen.Agent.FileInventory.Managers
{
    /// <summary>
    /// Base class for a background thread that sleeps until the named process event or the
    /// terminate event is signalled, and runs one processing pass per wake-up. Subclasses supply
    /// EventName and OnWorkerThreadProcess.
    /// </summary>
    public abstract class WorkerThread : IDisposable
    {
        #region fields

        private ManualResetEvent _terminateEvent = new ManualResetEvent(false);
        private EventWaitHandle _processEvent;
        private Thread _workerThread;
        private Stopwatch _stopwatch;

        #endregion Fields

        #region Methods

        public void Start()
        {
            // Only one thread per instance. Call Stop before calling Start again.
            if (_workerThread != null)
            {
                throw new InvalidOperationException("The worker is already started.");
            }
            EventWaitHandleSecurity securitySettings = new EventWaitHandleSecurity();

            // Everyone gets Modify rights, so processes running under other accounts can open the
            // named event and set it to trigger a pass.
            securitySettings.AddAccessRule(new EventWaitHandleAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                EventWaitHandleRights.Modify,
                AccessControlType.Allow));
            
            bool bCreatedEvent;
            // If an event with this name already exists it is opened, not created. Instances that
            // share an EventName therefore share one auto-reset event, and each Set wakes only one
            // waiter.
            _processEvent = new EventWaitHandle(false, EventResetMode.AutoReset, EventName, out bCreatedEvent, securitySettings);

            // A Set left over from an earlier Stop would otherwise make the new thread exit on its
            // first wait.
            _terminateEvent.Reset();

            _workerThread = new Thread(WorkerThreadStart);
            // As a background thread it does not keep the process alive if Stop is never called.
            _workerThread.IsBackground = true;
            _workerThread.Start();
        }

        public void Stop(int timeoutMs)
        {
            if (_workerThread != null)
            {
                // The loop sees this on its next wait, so a pass that is already running finishes
                // first.
                _terminateEvent.Set();
                // Waits at most timeoutMs. The reference is cleared whether or not the thread
                // ended in that time.
                _workerThread.Join(timeoutMs);
                _workerThread = null;

                if (_processEvent != null)
                {
                    _processEvent.Dispose();
                    _processEvent = null;
                }
            }
        }

        /// <summary>
        /// Only valid between Start and Stop, because _processEvent is null outside that window.
        /// </summary>
        public void Process()
        {
            _processEvent.Set();
        }

        protected abstract string EventName { get; }

        protected abstract void OnWorkerThreadProcess();

        // Specify -1 to never auto trigger the process event
        protected virtual int AutoTriggerTimeMs
        {
            get { return -1; }
        }

        // Indicates how long to wait between doing a processing pass.
        // Normally setting this is not required if you're using the AutoTriggerTime (see above)
        // However, if you're manually posting Process() events (perhaps accimentally)
        // you can effictively throttle the processing by specifiying a wait time.
        // NOTE:  If the time it takes to do processing exceeds this value,
        // then the wait is not done.
        protected virtual int MinWaitBetweenWorkMs
        {
            get
            {
                //no wait
                return 0;
            }
        }

        /// <summary>
        /// Runs on the worker thread. If OnWorkerThreadStart throws, the loop is skipped but
        /// OnWorkerThreadEnd still runs.
        /// </summary>
        protected virtual void WorkerThreadStart()
        {
            try
            {
                Logger.Info("Starting worker thread \"{0}\".", EventName);
                _stopwatch = Stopwatch.StartNew();

                OnWorkerThreadStart();

                WorkerThreadRun();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Error in worker thread \"{0}\" start.", EventName);
            }
            finally
            {
                Logger.Info("Worker thread \"{0}\" is shutting down.", EventName);
                OnWorkerThreadEnd();
            }
        }

        protected virtual void WorkerThreadRun()
        {
            // Wrap all calls in a try/catch block instead of the outside one.
            // We don't want to exit the worker th read until the thread is stopped.
            var handles = new WaitHandle[] { _terminateEvent, _processEvent };
            // Terminate is at index 0. When both events are signalled, WaitAny returns the lowest
            // index, so shutdown wins over a pending pass.
            while (true)
            {
                try
                {
                    // A timeout also falls through to a pass, which is how AutoTriggerTimeMs gives
                    // periodic work.
                    int iWaitResult = WaitHandle.WaitAny(handles, AutoTriggerTimeMs /*-1 for no auto trigger*/, false /*true to exit context, i.e. STA support for com.*/);
                    if (iWaitResult == 0) break;
                    WorkerThreadProcess();
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Stop may have returned before this thread ended and disposed the wait handles.
                    if (_workerThread != Thread.CurrentThread) break;
                    Logger.Exception(ex, "Error in worker thread \"{0}\" loop.", EventName);
                }
            }
        }

        protected virtual void WorkerThreadProcess()
        {
            var startMs = _stopwatch.ElapsedMilliseconds;
            OnWorkerThreadProcess();
            var endMs = _stopwatch.ElapsedMilliseconds;

            // Caps the duration so the cast cannot overflow. With MinWaitBetweenWorkMs 5000, a
            // 1200 ms pass waits 3800 ms and a 6000 ms pass does not wait.
            int durationMs = int.MaxValue;
            if ((endMs - startMs) < int.MaxValue)
            {
                durationMs = (int)(endMs - startMs);
            }

            // Subtract the last duration.
            int waitMs = MinWaitBetweenWorkMs - durationMs;

            if (waitMs > 0)
            {
                // Waits on the terminate event rather than sleeping, so Stop cuts the throttle
                // delay short.
                _terminateEvent.WaitOne(waitMs);
            }
        }

        protected virtual void OnWorkerThreadEnd()
        { }

        protected virtual void OnWorkerThreadStart()
        { }

        #region IDisposable Members

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool managed)
            Dispose(true);
        }

        /// <summary>
        /// Dispose(bool managed) executes in two distinct scenarios.
        /// If managed==true, the method has been called directly 
        /// or indirectly by a user's code. Managed and unmanaged resources can exist.
        /// If managed==false, the method has been called by 
        /// the runtime from inside the finalizer and only unmanaged resources can exist. You need to allow the default finalizer processing to occur. (Dont do anything)
        /// </summary>
        /// <param name="managed">Is the caller managed or unmanaged</param>
        protected virtual void Dispose(bool managed)
        {
            if (managed)
            {
                // Dispose managed resources.
                if (_workerThread != null)
                {
                    // Stop(0) signals the thread to end but does not wait for it.
                    Stop(0);
                }

                // The terminate event is disposed, so the instance cannot be started again after
                // Dispose.
                _terminateEvent.Dispose();
            }
        }

        #endregion
        #endregion
    }
}
