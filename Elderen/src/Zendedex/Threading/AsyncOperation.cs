/*
 * Runs one operation on a scheduler and shares its outcome with every caller that asked for it
 * while it was running. Initiate records a callback and starts a task only when none is in flight,
 * so later callers join the same run. When the operation ends, DoOperation wraps the result or
 * exception. NotifyAndReset then swaps out the waiter list and clears the task under the lock, and
 * calls each waiter outside the lock, so the next Initiate starts a fresh run. _lock guards both
 * _waiters and _task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zendedex.Logging;
using Zendedex.Tasks;

namespace Zendedex.Threading
{
    [Serializable]
    public class AsyncOperationException
        : Exception
    {
        public AsyncOperationException()
        {
        }
        public AsyncOperationException(String message) 
            : base( message )
        {
        }
        public AsyncOperationException(String message, Exception inner) 
            : base( message, inner )
        {
        }
        protected AsyncOperationException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
            : base( info, context )
        {
        }
    }

    public sealed class AsyncOperation<TResult> : IDisposable
    {
        public String Name { get; }

        private readonly object _lock = new object();
        private readonly Func<TResult> _operation;
        private readonly CancellationTokenSource _cancel;
        private readonly ITaskSchedulerProvider _tsp;
        private readonly IApplicationLog _log;
        /// <summary>
        /// Callbacks waiting on the current run. A new list replaces it each time a run completes.
        /// </summary>
        private List<Action<IAsyncOperationResult<TResult>>> _waiters;
        /// <summary>
        /// Non-null while a run is in flight.
        /// </summary>
        private Task _task;

        public AsyncOperation(String name, Func<TResult> operation, ITaskSchedulerProvider tsp, IApplicationLog log)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name cannot be null or empty", nameof(name));
            }

            this.Name = name;
            this._operation = operation ?? throw new ArgumentNullException(nameof(operation));
            this._tsp = tsp ?? throw new ArgumentNullException(nameof(tsp));
            this._log = log ?? throw new ArgumentNullException(nameof(log));

            this._cancel = new CancellationTokenSource();

            this._waiters = new List<Action<IAsyncOperationResult<TResult>>>();
        }

        public void Initiate(Action< IAsyncOperationResult<TResult>> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            // Adding the callback and checking _task happen under one lock. This is why two
            // concurrent callers cannot both start a run, and why no callback can miss the run it
            // joined.
            lock (_lock)
            {
                _waiters.Add(callback);

                if (_task == null)
                {
                    _task = _tsp.Start(DoOperation, _cancel.Token);
                }
            }
        }

        /// <summary>
        /// Reading Result rethrows a captured failure wrapped in AsyncOperationException, with the
        /// original as the inner exception. Exception returns the failure without throwing.
        /// </summary>
        private sealed class AsyncOperationResult: IAsyncOperationResult<TResult>
        {
            readonly TResult _result;
            readonly Exception _exception;

            public TResult Result
            {
                get
                {
                    if (_exception != null)
                    {
                        throw new AsyncOperationException( _exception.Message, _exception );
                    }

                    return _result;
                }
            }

            public Exception Exception => _exception;

            public AsyncOperationResult(TResult result, Exception exception)
            {
                _result = result;
                _exception = exception;
            }
        }

        private void NotifyAndReset(AsyncOperationResult retVal )
        {
            List<Action<IAsyncOperationResult<TResult>>> waiters;

            // Swapping the list and clearing _task in one locked step means a callback that
            // arrives afterwards starts a new run. It does not join a list that is already being
            // notified.
            lock (_lock)
            {
                waiters = _waiters;
                _waiters = new List<Action<IAsyncOperationResult<TResult>>>();

                _task = null;
            }

            // Callbacks run outside the lock, so a callback may call Initiate again without
            // deadlocking. A callback that throws is logged, and the remaining callbacks still
            // run.
            foreach (var a in waiters)
            {
                try
                {
                    a(retVal);
                }
                catch (Exception ex)
                {
                    _log.Exception(ex, $"Waiter action throw exception when notifying for operation \"{this.Name}\".");
                }
            }
        }

        private void DoOperation()
        {
            try
            {
                var result = default(TResult);
                Exception exception = null;

                // A failing operation is captured rather than rethrown, so every waiter receives
                // the failure inside its result.
                try
                {
                    result = _operation();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                var ret_val = new AsyncOperationResult(result, exception);

                NotifyAndReset(ret_val);
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            // Disposes only the cancellation token source.
            _cancel.Dispose();
        }
    }
}
