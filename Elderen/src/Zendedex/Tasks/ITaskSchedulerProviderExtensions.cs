/*
 * Wraps Task.Factory.StartNew so work is queued on a chosen scheduler, either the provider's
 * Default or High scheduler or one passed in directly. The scheduler is named explicitly, so
 * TaskScheduler.Current is never used. A lambda that returns a value binds to the Func<T> overload
 * and gives a Task<T>.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zendedex.Tasks
{
    public static class ITaskSchedulerProviderExtensions
	{
		public static Task<T> Start<T>(this ITaskSchedulerProvider tsp, Func<T> func, CancellationToken cancel = default(CancellationToken), TaskCreationOptions options = TaskCreationOptions.None)
		{
			// If the token is already cancelled, StartNew returns a cancelled task and func never
			// runs.
			return Task<T>.Factory.StartNew(func, cancel, options, tsp.Default);
		}

		public static Task Start(this ITaskSchedulerProvider tsp, Action action, CancellationToken cancel = default(CancellationToken), TaskCreationOptions options = TaskCreationOptions.None)
		{
			return Task.Factory.StartNew(action, cancel, options, tsp.Default);
		}

		public static Task<T> StartHigh<T>(this ITaskSchedulerProvider tsp, Func<T> func, CancellationToken cancel = default(CancellationToken), TaskCreationOptions options = TaskCreationOptions.None)
		{
			return Task<T>.Factory.StartNew(func, cancel, options, tsp.High);
		}

		public static Task StartHigh(this ITaskSchedulerProvider tsp, Action action, CancellationToken cancel = default(CancellationToken), TaskCreationOptions options = TaskCreationOptions.None)
		{
			return Task.Factory.StartNew(action, cancel, options, tsp.High);
		}



		/// <summary>
		/// These overloads take the scheduler itself, so callers that hold a TaskScheduler such as
		/// Messaging can use the same helpers.
		/// </summary>
		public static Task<T> Start<T>(this TaskScheduler scheduler, Func<T> func, CancellationToken cancel = default(CancellationToken), TaskCreationOptions options = TaskCreationOptions.None)
		{
			return Task<T>.Factory.StartNew(func, cancel, options, scheduler);
		}

		public static Task Start(this TaskScheduler scheduler, Action action, CancellationToken cancel = default(CancellationToken), TaskCreationOptions options = TaskCreationOptions.None)
		{
			return Task.Factory.StartNew(action, cancel, options, scheduler);
		}
	}
}
