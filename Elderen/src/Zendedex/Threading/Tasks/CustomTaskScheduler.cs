using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zendedex.Threading.Tasks
{
/// <summary>
/// <para>
/// A simple TaskScheduler for PBE Utilities
/// </para>
/// <para>
/// Creates a custom number of threads to handle an infinite number of producer tasks.
/// Tasks are created using Task.Factory and are queued onto this scheduler.
/// The number of threads determines maximum parallelization.
/// </para>
/// <para>
/// http://www.codeproject.com/Articles/278793/Introduction-to-Task-Schedulers-in-NET-Framework-4
/// </para>
/// </summary>
	public sealed class CustomTaskScheduler : TaskScheduler, IDisposable
	{
		#region members

		/// <summary>
		/// Tasks are keyed by a Guid so that inline execution can remove one from the lookup. Its
		/// id then stays in the queue and is skipped when dequeued.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, Task> _queueLookup = new ConcurrentDictionary<Guid, Task>();
		private readonly ConcurrentQueue<Guid> _queue = new ConcurrentQueue<Guid>();

		private readonly int _maxParallelism;
		private readonly Thread[] _workerThreads;
		private AutoResetEvent _newTasks = new AutoResetEvent(false);
		private ManualResetEvent _terminate = new ManualResetEvent(false);
		/// <summary>
		/// Changed only through Interlocked. The volatile reads in ScheduleTasks give approximate
		/// values, so the parallelism cap is soft.
		/// </summary>
		private volatile int _concurrentTasks;
		private Action<Exception, string> _onException;

		#endregion members

		#region ctor and finalizer

		/// <summary>
		///   Creates a specified number of threads to process all tasks queued on this scheduler
		/// </summary>
		public CustomTaskScheduler(int maxParallelism)
		{
			// The number of dedicated threads created here equals maxParallelism, so the upper
			// bound limits how many threads one scheduler can create.
			if (maxParallelism > 1024
				|| maxParallelism < 1)
			{
				throw new ArgumentException("maxParallelism must be from 1 to 1024 inclusive", "maxParallelism");
			}

			_maxParallelism = maxParallelism;

			//initialize with a noop exception catching action
			this._onException = (ex, method) =>
				{
				};

			// All threads start right away and live until Dispose, whether or not any task is ever
			// queued.
			_workerThreads = new Thread[maxParallelism];

			for (var i = 0; i < maxParallelism; i++)
			{
				//First create our worker thread
				_workerThreads[i] = new Thread(WorkerRun) { IsBackground = true };

				//Start a background worker thread running the WorkerRun() method and passing in this TaskScheduler's worker methods
				_workerThreads[i].Start();
			}
		}

		/// <summary>
		/// Instantiates a new instance of the CustomTaskScheduler class with the number of threads set to
		/// four per processor, at most 32.
		/// </summary>
		public CustomTaskScheduler()
			: this(Math.Min((Environment.ProcessorCount * 4), 32))
		{
		}

		#endregion ctor and finalizer

		#region properties

		public int ConcurrentTasks
		{
			get
			{
				return _concurrentTasks;
			}
		}

		public Action<Exception, string> OnException
		{
			get { return _onException; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value", "OnException cannot be null.");
				}
				_onException = value;
			}
		}

		#endregion properties

		#region TaskScheduler

		#region WorkerRun

		private void WorkerRun()
		{
			//This method gets called when a scheduler thread gets started. As long as the scheduler hasn't been disposed, we should 
			//  go and process the task queue - calling ScheduleTasks() waits for some on the new task event to be signalled and then
			//  handles processing all tasks after executing them

			//Try/Catch everything and swallow silently
			try
			{
				//this could throw an ObjectDisposed exception since it gets disposed separately.  so try/catch it so the app doesn't puke.
				var shutdownOrProcess = new WaitHandle[] { _terminate, _newTasks };
				while (true)
				{
					try
					{
						// Wait for a new task to be scheduled or the shutdown event to be signalled
						//  we'll either go to some new tasks and process them or we'll kill the thread's processing
						if (0 == WaitHandle.WaitAny(shutdownOrProcess, 100))
							break;

						//Task not being processed or shutdown has been called, so process the work items.
						ScheduleTasks();
					}
					catch (ThreadAbortException)
					{
						// A ThreadAbortException is rethrown so that the outer handler ends the
						// thread quietly instead of looping.
						throw;
					}
					catch (ObjectDisposedException)
					{
						// The wait handles are disposed once Dispose has run, so the thread ends.
						break;
					}
					catch (Exception ex)
					{
						// The handler runs on the worker thread, so it can itself throw. That
						// exception lands in the outer catch and ends the thread.
						_onException(ex, "WorkerRun-Inner");
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				_onException(ex, "WorkerRun");
			}
		}
		#endregion WorkerRun

		#region ScheduleTasks

		/// <summary>
		///   Actually handles processing the worker tasks
		/// </summary>
		private void ScheduleTasks()
		{
			Guid taskId;

			// check to see if we can execute tasks
			while (_concurrentTasks < _maxParallelism && _queue.TryDequeue(out taskId))
			{
				//We have more tasks than max parallelism and aren't shutting down, so set the handle off again
				//  so that they get processed in parallel when worker threads are ready
				if (_queue.Count > 0
					&& _concurrentTasks < _maxParallelism)
				{
					// The event is re-signalled so that another idle worker wakes and shares a
					// backlog that this thread would otherwise drain one task at a time.
					_newTasks.Set();
				}

				//Try to execute the task (which removes it from the queue)
				Task task;

				// This fails when TryExecuteTaskInline already took the task, and the stale id is
				// then dropped.
				if (_queueLookup.TryRemove(taskId, out task))
				{
					ExecuteTask(task);
				}
			}
		}

		private void ExecuteTask(object task)
		{
			try
			{
				Interlocked.Increment(ref this._concurrentTasks);
				try
				{
					// TryExecuteTask returns false when the task has already run or was cancelled.
					// That case is reported through OnException.
					if (!TryExecuteTask((Task)task))
					{
						throw (new InvalidOperationException("Task execution failed"));
					}
				}
				catch (Exception ex)
				{
					_onException(ex, "ExecuteTask");
				}
				finally
				{
					// The decrement runs even when the task throws, so ConcurrentTasks returns to
					// zero once no task is running.
					Interlocked.Decrement(ref this._concurrentTasks);
				}
			}
			catch (Exception)
			{
				//swallow exceptions silently
			}
		}
		#endregion ScheduleTasks

		#region GetScheduledTasks

		/// <summary>
		///   Gets an enumerable containing the tasks currently scheduled to this scheduler
		/// </summary>
		protected override IEnumerable<Task> GetScheduledTasks()
		{
			// Returns a snapshot taken from the lookup, not from the FIFO queue, which can hold
			// ids that have already been removed.
			return _queueLookup.Values;
		}
		#endregion GetScheduledTasks

		#region QueueTask

		/// <summary>
		///   Queues a task to this scheduler and notifies the task processing thread that a new task is available
		/// </summary>
		protected override void QueueTask(Task task)
		{
			//Create a new key and add the task to the lookup
			var key = Guid.NewGuid();
			//we have guid collisions... this just overrides the old ones
			this._queueLookup[key] = task;

			//Simultaneously add tasks to the FIFO queue
			this._queue.Enqueue(key);

			//Signal to all threads that a new task is available
			_newTasks.Set();
		}
		#endregion QueueTask

		#region TryExecuteTaskInline

		/// <summary>
		///   Attempts to execute the specified task inline or queues it to be executed later
		/// </summary>
		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
		{
			//Remove the current task from the queue so nothign else gets scheduled
			if (taskWasPreviouslyQueued)
			{
				// Attempt to remove the task from the queue
				var key = null as Guid?;
				// This is a linear scan over every pending task, with cost proportional to the
				// queue length on each inline attempt.
				foreach (var kvp in this._queueLookup)
				{
					if (object.ReferenceEquals(task, kvp.Value))
					{
						key = kvp.Key;
						break;
					}
				}

				//if it wasn't there, just return false
				if (!key.HasValue)
				{
					return false;
				}

				//see if we can remove it, if not, just return false
				if (!this._queueLookup.TryRemove(key.Value, out task))
				{
					return false;
				}
			}

			//Execute the task on this thread (either it was previously queued and now removed or otherwise)
			return TryExecuteTask(task);
		}
		#endregion TryExecuteTaskInline

		#endregion TaskScheduler

		#region Dispose

		/// <summary>
		/// Tear down this scheduler object by releasing all references and disposing of any
		/// synchronization-related resources.  Calling tasks may throw ObjectDisposedExceptions
		/// until they complete.  Use ConcurrentTasks to check on if any tasks are still execting or waiting
		/// to execute before calling Dispose
		/// </summary>
		public void Dispose()
		{
			// set the event to start cleanup
			this._terminate.Set();

			// wait for all threads to terminate
			// https://msdn.microsoft.com/library/system.diagnostics.stopwatch(v=vs.110).aspx
			var stopWatch = Stopwatch.StartNew();

			// Each worker notices the terminate signal within about 100 ms. Threads blocked in a
			// long task can outlive the 30 second limit.
			while (this._workerThreads.Count(t => t.IsAlive) != 0)
			{
				// If we've been in here for more than 30 seconds, then something is very definitely wrong.
				// Break out and allow the dispose to carry on.
				if (stopWatch.ElapsedMilliseconds > (1000 * 30)) break;

				Thread.Sleep(100);
			}

			// everything should be OK to dispose now

			var term = _terminate;
			var newTasks = _newTasks;
			// The fields are nulled before disposal, so a worker still running afterwards gets a
			// NullReferenceException, which is swallowed, or an ObjectDisposedException from its
			// wait, which ends it.
			_newTasks = null;
			_terminate = null;
			term.Dispose();
			newTasks.Dispose();
		}
		#endregion Dispose
	}

}
