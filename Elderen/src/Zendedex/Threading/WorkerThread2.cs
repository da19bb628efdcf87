using System;
using System.Threading;

using Elderen;

namespace Zendedex.Threading
{
	/// <summary>
	/// Runs ProcessAction on one background thread, either every IntervalMs milliseconds or as soon
	/// as ProcessNow is called, until a stop is requested.
	/// </summary>
	public sealed class WorkerThread2 : IDisposable
	{
		
		#region Fields and Properties
		private Thread _thread;
		private Ref<int> _intervalMs = new Ref<int>(10000);
		private readonly ManualResetEvent _terminate = new ManualResetEvent(false);
		private readonly AutoResetEvent _process = new AutoResetEvent(false);

		public int IntervalMs
		{
			get { return _intervalMs.Value; }
			// The setter swaps in a new Ref instead of mutating the old one, so the worker loop
			// reads either the old value or the new one. The new interval takes effect on the next
			// wait.
			set { _intervalMs = new Ref<int>(value); }
		}
		public Action ProcessAction { get; set; }
		public Action StartupAction { get; set; }
		public Action ShutdownAction { get; set; }
		public Action<Exception, string> ExceptionAction { get; set; }

		public bool IsAlive => _thread?.IsAlive ?? false;
		#endregion Fields and Properties

		#region Methods

		/// <summary>
		///   Starts the worker thread if it is not already running
		/// </summary>
		public void Start()
		{
			// A thread that a timed-out Stop left running has been told to terminate; it is
			// waited for, so the new thread neither runs beside it nor is skipped.
			if (_thread != null && _thread.IsAlive && _terminate.WaitOne(0))
				_thread.Join();
			if (_thread == null || !_thread.IsAlive)
			{
				// The terminate event must be cleared before starting, or a thread started after
				// Stop would see the old signal and exit at once.
				_terminate.Reset();
				_thread = new Thread(RunWorkerThread) { IsBackground = true };
				_thread.Start();
			}
		}

		/// <summary>
		///   Signals the worker thread to process immediately
		/// </summary>
		public void ProcessNow()
		{
			// Because the event auto-resets, several calls made before the worker wakes still
			// produce only one extra pass.
			_process?.Set();
		}

		/// <summary>
		///   Stops the worker thread
		/// </summary>
		public void Stop()
		{
			// Without a timeout this blocks until the loop finishes its current ProcessAction and
			// ShutdownAction.
			Stop(null);
		}

		/// <summary>
		///   Stops the worker thread within the specified timeout
		/// </summary>
		/// <returns> true if it stopped, false if it timed out </returns>
		public bool Stop(int? timeoutMs)
		{
			var stopped = true;
			if (_thread != null)
			{
				//Signal that the worker thread should terminate
				_terminate.Set();
				if (timeoutMs.HasValue)
					stopped = _thread.Join(timeoutMs.Value);
				else
					_thread.Join();
				// The field is cleared only when the thread has exited, so a later Start cannot
				// create a second thread while the first is still running.
				if (stopped)
					_thread = null;
			}
			return stopped;
		}

		/// <summary>
		/// Requests that the thread stop processing. It is common for the thread to not
		/// stop quickly via this request due to locks.
		/// </summary>
		public void RequestStop()
		{
			_terminate.Set();
		}

		/// <summary>
		/// Waits until the thread is shutting down or for the specified time.
		/// Returns true if shutting down, false if it timed out.
		/// </summary>
		public bool InternalWaitShutdown(int waitTimeMs)
		{
			// This returns true as soon as a stop is requested, so a long ProcessAction can poll
			// it to exit early.
			return _terminate.WaitOne(waitTimeMs);
		}

		public void Dispose()
		{
			Stop();
			_terminate.Dispose();
			_process.Dispose();
			// The terminate and process events are disposed after Stop, because the worker thread
			// waits on both until it exits.
			GC.SuppressFinalize(this);
		}

		private void RunWorkerThread()
		{
			//Catch any errors because we have nowhere for them to go
			try
			{
				try
				{
					StartupAction?.Invoke();
					// WaitAny returns the lowest signalled index, so index 0 (terminate) takes
					// priority when both events are set.
					var shutdownOrProcess = new WaitHandle[] { _terminate, _process };
					while (true)
					{
						//Wait for a new task to be scheduled or the shutdown event to be signalled
						if (WaitHandle.WaitAny(shutdownOrProcess, _intervalMs.Value) == 0)
							break;

						//Task not being processed or shutdown has been called, so process the work items.

						try
						{
							// Reached on a timeout as well as on ProcessNow, so the action also
							// runs every IntervalMs with no signal.
							this.ProcessAction?.Invoke();
						}
						catch (Exception ex)
						{
							// Exceptions from ProcessAction are reported and the loop keeps
							// running. Only a startup failure ends the thread.
							this.ExceptionAction?.Invoke(ex, "Error in worker thread processing loop.");
						}
					}
				}
				catch (Exception ex)
				{
					this.ExceptionAction?.Invoke(ex, "Error in worker thread startup.");
				}
				finally
				{
					// ShutdownAction runs on both a normal stop and a startup failure. The outer
					// empty catch swallows anything it or ExceptionAction throws.
					ShutdownAction?.Invoke();
				}
			}
			catch
			{
			}
		}
		#endregion Methods
	}
}
