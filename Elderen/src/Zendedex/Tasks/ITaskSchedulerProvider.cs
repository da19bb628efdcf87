using System.Threading.Tasks;

namespace Zendedex.Tasks
{
	/// <summary>
	/// Provides task schedulers used indirectly through PSO messaging.
	/// </summary>
	/// <remarks>
	/// Allows for continuations to be scheduled at different priority points within the system
	/// Messaging is the default usage
	/// </remarks>
	public interface ITaskSchedulerProvider
	{
		/// <summary>
		/// The default task scheduler (use 'Messaging' if nesting PSO's to ensure this default queue is not flooded)
		/// </summary>
		TaskScheduler Default { get; }

		/// <summary>
		/// Use for messaging
		/// </summary>
		TaskScheduler Messaging { get; }

		/// <summary>
		/// Use for messaging, takes priority over other scheduling tasks. Used sparingly and without much length since it will preempt lesser priority scheduling.
		/// </summary>
		TaskScheduler High { get; }

		/// <summary>
		/// The number of threads used by the default scheduler
		/// </summary>
		int DefaultThreadCount { get; }

		/// <summary>
		/// The number of threads used by the messaging scheduler
		/// </summary>
		int MessagingThreadCount { get; }

		/// <summary>
		/// The number of threads used by the high priority scheduler
		/// </summary>
		int HighThreadCount { get; }
	}
}
